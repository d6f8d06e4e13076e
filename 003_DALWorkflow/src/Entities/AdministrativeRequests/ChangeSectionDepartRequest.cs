/*
 * Holds only the master request key and its WfMasterRequest navigation, with no request-specific
 * fields.
 */
namespace DAL.Workflow.Entities.AdministrativeRequests
{
    public partial class ChangeSectionDepartRequest
    {
        public int MasterRequestCode { get; set; }

        public virtual WfMasterRequest MasterRequestCodeNavigation { get; set; }
    }
}
