/*
 * Partial entity class with a readable and settable integer ProfDevCommunityServiceStatusCode.
 */
namespace DAL.Workflow.Entities.Academic
{
    public partial class Academic_ProfDevCommunityServiceStatus
    {
        public int ProfDevCommunityServiceStatusCode { get; set; }
    }
}
