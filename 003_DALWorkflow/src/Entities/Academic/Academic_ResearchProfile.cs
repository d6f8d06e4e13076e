/*
 * Partial entity pairing an integer MasterRequestCode with an integer ResearchProfileTypeCode.
 */
namespace DAL.Workflow.Entities.Academic
{
    public partial class Academic_ResearchProfile
    {
        public int MasterRequestCode { get; set; }
        public int ResearchProfileTypeCode { get; set; }
    }
}
