
/*
 * Holds only the master request key and its WfMasterRequest navigation.
 */
namespace DAL.Workflow.Entities.AdministrativeRequests
{
    public partial class ReimbursementRequest
    {
        public int MasterRequestCode { get; set; }

        public virtual WfMasterRequest MasterRequestCodeNavigation { get; set; }
    }
}
