/*
 * Holds a section's string code with its Name and ArabicName.
 */
namespace Models.Workflow.RecruitRequests.Dto
{
    public class SectionDto
    {
        public string SectionCode { get; set; }
        public string Name { get; set; }
        public string ArabicName { get; set; }
    }
}
