/*
 * A division keyed by a string code, with Name and ArabicName.
 */
namespace Models.Workflow.RecruitRequests.Dto
{
    public class DivisionDto
    {
        public string DivisionCode { get; set; }
        public string Name { get; set; }
        public string ArabicName { get; set; }
    }
}
