/*
 * Links one WfMasterRequest to one MaintenanceType by their integer codes, each paired with a
 * navigation property for loading the related row.
 */
using DAL.Workflow.Entities.BasicData;

namespace DAL.Workflow.Entities.AdministrativeRequests
{
    public partial class MaintenancesRequest
    {
        public int MasterRequestCode { get; set; }
        public int MaintenanceTypeCode { get; set; }

        public virtual WfMasterRequest WFMasterRequestsCodeNavigation { get; set; }
        public virtual MaintenanceType WFMaintenanceTypeCodeNavigation { get; set; }
    }
}
