/*
 * Partial entity class with a readable and settable integer ResearchProfileTypeCode.
 */
namespace DAL.Workflow.Entities.Academic
{
    public partial class Academic_ResearchProfileType
    {
        public int ResearchProfileTypeCode { get; set; }
    }
}
