using System;
using System.IO;
using DAL.Workflow;

namespace BLL.Workflow.Helper
{
    /// <summary>
    /// Request attachments on the branch's disk, one folder a request:
    /// BranchWorkFlowFolder/{request type:000}/{request code:0000000}.
    /// </summary>
    public class LocalStorageManagement
    {
        public string GetWorkFlowPathAttachment(double requestCode, RequestType requestType)
        {
            return Path.Combine(ApplicationContext.AppConfiguration.BranchWorkFlowFolder,
                ((int)requestType).ToString("000"), requestCode.ToString("0000000"));
        }

        public string GetWorkFlowPathAttachmentForSignature(double requestCode, RequestType requestType, int signatureStepNumber)
        {
            return Path.Combine(GetWorkFlowPathAttachment(requestCode, requestType), "Signatures", signatureStepNumber.ToString());
        }

        /// <summary>
        /// Writes the base64 content as folder/fileName, creating the folder; returns the file's path.
        /// </summary>
        public string SaveFile(string folder, string fileBase64, string fileName)
        {
            var filePath = Path.Combine(folder, fileName);
            Directory.CreateDirectory(Path.GetDirectoryName(filePath));
            File.WriteAllBytes(filePath, Convert.FromBase64String(fileBase64));
            return filePath;
        }

        /// <summary>
        /// The file's bytes, or null when there is no such file.
        /// </summary>
        public byte[] ReadFile(string filePath)
        {
            return File.Exists(filePath) ? File.ReadAllBytes(filePath) : null;
        }
    }
}
