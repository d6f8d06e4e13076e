/*
 * Attaches one file to a master request by MasterRequestCode, with its file name and file type as
 * strings.
 */
namespace DAL.Workflow.Entities
{
    public partial class WfMasterRequestsFile
    {
        public int MasterRequestFileCode { get; set; }
        public int MasterRequestCode { get; set; }
        public string FileName { get; set; }
        public string FileType { get; set; }

        public virtual WfMasterRequest MasterRequestCodeNavigation { get; set; }
    }
}
