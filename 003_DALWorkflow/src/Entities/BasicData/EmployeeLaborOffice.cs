/*
 * Pairs an employee code with an establishment code.
 */
namespace DAL.Workflow.Entities.BasicData
{
    public partial class EmployeeLaborOffice
    {
        public int EmployeeCode { get; set; }
        public int EstablishmentCode { get; set; }
    }
}
