/*
 * Links a master request to a maintenance type. Each is held both as an int code and as a
 * navigation object, and nothing here keeps the two in step.
 */
using Models.Workflow.BasicData.Dto;

namespace Models.Workflow.AdministrativeRequests.Dto
{
    public class MaintenancesRequestDto
    {
        public int MasterRequestCode { get; set; }
        public int MaintenanceTypeCode { get; set; }
        public MaintenanceTypeDto WFMaintenanceTypeCodeNavigation { get; set; }
        public WfMasterRequestDto WFMasterRequestsCodeNavigation { get; set; }
    }
}
