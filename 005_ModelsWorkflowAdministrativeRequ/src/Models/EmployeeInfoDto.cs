/*
 * Position, section and department each come as an English and an Ar pair, while FoundationName
 * has a single form. EmployeeCode is the only numeric member.
 */
namespace Models.Workflow.Models
{
    /// <summary>
    /// The requesting employee's names and organisation shown with a request.
    /// </summary>
    public class EmployeeInfoDto
    {
        public int EmployeeCode { get; set; }
        public string Arabic_Name { get; set; }
        public string English_Name { get; set; }
        public string PositionName { get; set; }
        public string PositionNameAr { get; set; }
        public string SectionName { get; set; }
        public string SectionNameAr { get; set; }
        public string DepartmentName { get; set; }
        public string DepartmentNameAr { get; set; }
        public string FoundationName { get; set; }
    }
}
