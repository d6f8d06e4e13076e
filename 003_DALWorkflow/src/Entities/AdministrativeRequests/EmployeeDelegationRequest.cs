/*
 * Links a WfMasterRequest to a delegation by DelegationId, a plain integer with no navigation
 * property here.
 */
namespace DAL.Workflow.Entities.AdministrativeRequests
{
    public partial class EmployeeDelegationRequest
    {
        public int MasterRequestCode { get; set; }
        public int DelegationId { get; set; }

        public virtual WfMasterRequest MasterRequestCodeNavigation { get; set; }
    }
}
