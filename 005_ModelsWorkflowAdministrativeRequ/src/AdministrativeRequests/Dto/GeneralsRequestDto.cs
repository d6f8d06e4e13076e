/*
 * A general request that links a master request to its general request type, with navigation
 * fields for both.
 */
namespace Models.Workflow.AdministrativeRequests.Dto
{
    public class GeneralsRequestDto
    {
        public int MasterRequestCode { get; set; }
        public int GeneralRequestTypeCode { get; set; }
        public GeneralRequestTypeDto GeneralRequestTypeCodeNavigation { get; set; }
        public WfMasterRequestDto MasterRequestCodeNavigation { get; set; }
    }
}
