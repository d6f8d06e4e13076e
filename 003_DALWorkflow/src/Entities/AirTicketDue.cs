/*
 * Links an employee to an optional airline code through AirTicketDueCode.
 */
namespace DAL.Workflow.Entities
{
    public partial class AirTicketDue
    {
        public int AirTicketDueCode { get; set; }
        public int EmployeeCode { get; set; }
        public int? AirlineCode { get; set; }
    }
}
