/*
 * An employee grade's integer code with Name and Arabic_Name.
 */
namespace Models.Workflow.RecruitRequests.Dto
{
    public class EmployeeGradesDto
    {
        public int EmployeeGradeCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
