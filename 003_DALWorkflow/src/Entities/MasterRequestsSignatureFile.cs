/*
 * A file attached to a master request signature: its own code, the signature code, the file name
 * and type, and the WfMasterRequestsSignature reference.
 */
namespace DAL.Workflow.Entities
{
    public partial class MasterRequestsSignatureFile
    {
        public int MasterRequestSignatureFileCode { get; set; }
        public int MasterRequestSignatureCode { get; set; }
        public string FileName { get; set; }
        public string FileType { get; set; }

        public virtual WfMasterRequestsSignature MasterRequestsSignature { get; set; }
    }
}
