/*
 * Lookup of an employee grade: an integer code, Name and Arabic_Name.
 */
namespace DAL.Workflow.Entities.BasicData
{
    public partial class EmployeeGrades
    {
        public int EmployeeGradeCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
