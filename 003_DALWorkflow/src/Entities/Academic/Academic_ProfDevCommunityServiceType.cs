/*
 * Partial entity class with a readable and settable integer ProfDevCommunityServiceTypeCode.
 */
namespace DAL.Workflow.Entities.Academic
{
    public partial class Academic_ProfDevCommunityServiceType
    {
        public int ProfDevCommunityServiceTypeCode { get; set; }
    }
}
