/*
 * Attaches one file name to a client master request through MasterRequestCode and its navigation.
 */
namespace DAL.Workflow.Entities
{
    public partial class WfClientMasterRequestsFile
    {
        public int MasterRequestFileCode { get; set; }
        public int MasterRequestCode { get; set; }
        public string FileName { get; set; }

        public virtual WfClientMasterRequest MasterRequestCodeNavigation { get; set; }
    }
}
