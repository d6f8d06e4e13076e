/*
 * Pairs an optional EmployeeCode with a SectionCode string; either can be null.
 */
namespace DAL.Workflow.Entities
{
    public partial class EmployeeSearch
    {
        public int? EmployeeCode { get; set; }
        public string SectionCode { get; set; }
    }
}
