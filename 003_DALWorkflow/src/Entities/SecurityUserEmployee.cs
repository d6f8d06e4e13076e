/*
 * Pairs a SecurityUserCode with an EmployeeCode, one pair per row.
 */
namespace DAL.Workflow.Entities
{
    public partial class SecurityUserEmployee
    {
        public int SecurityUserCode { get; set; }
        public int EmployeeCode { get; set; }
    }
}
