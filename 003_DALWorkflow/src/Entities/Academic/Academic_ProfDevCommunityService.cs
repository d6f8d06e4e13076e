/*
 * Partial entity pairing an integer MasterRequestCode with ProfDevCommunityServiceTypeCode.
 */
namespace DAL.Workflow.Entities.Academic
{
    public partial class Academic_ProfDevCommunityService
    {
        public int MasterRequestCode { get; set; }
        public int ProfDevCommunityServiceTypeCode { get; set; }
    }
}
