/*
 * Holds five boolean vacation settings: multiple requests, air tickets, salary advances,
 * disclaimers and showing an estimated balance.
 */
namespace Models.Workflow.AttendanceRequests.Dto
{
    public class VacationSignatureConfigParameterDto
    {
        public bool AllowMultipleVacationRequest { get; set; }
        public bool AirTicketRequired { get; set; }
        public bool SalaryAdvanceRequired { get; set; }
        public bool HaveDisclaimer { get; set; }
        public bool ShowEstimatedBalance { get; set; }
    }
}
