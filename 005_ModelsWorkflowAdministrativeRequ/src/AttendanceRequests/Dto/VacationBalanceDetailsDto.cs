/*
 * Carries three vacation balances of an employee as doubles.
 */
namespace Models.Workflow.AttendanceRequests.Dto
{
    public class VacationBalanceDetailsDto
    {
        public double Annual { get; set; }
        public double Dayoff { get; set; }
        public double OtherBalance { get; set; }
    }
}
