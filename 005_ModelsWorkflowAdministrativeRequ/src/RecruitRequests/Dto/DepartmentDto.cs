/*
 * A department keyed by a string code, with Name and ArabicName.
 */
namespace Models.Workflow.RecruitRequests.Dto
{
    public class DepartmentDto
    {
        public string DepartmentCode { get; set; }
        public string Name { get; set; }
        public string ArabicName { get; set; }
    }
}
