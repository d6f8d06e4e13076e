/*
 * Holds the switches and limits for vacation requests: which balances to show, whether
 * disclaimers, air tickets, salary advances, bridges and multiple requests apply, and two
 * disclaimer-date day limits.
 */
namespace Models.Workflow.AttendanceRequests.Dto
{
    public class VacationRequestConfigParameter
    {
        public bool WFShowAnnualBalance { get; set; }
        public bool WFShowDayoffBalance { get; set; }
        public bool WFShowHolidayBalance { get; set; }
        /// <summary>
        /// This is one of three int settings, and the rest are flags.
        /// </summary>
        public int WFVacationMissionNumber { get; set; }
        public bool WFHaveDisclaimer { get; set; }
        public int WfVacMaxDaysDisclaimerDate { get; set; }
        public int WfVacMinDaysDisclaimerDate { get; set; }
        public bool WFAllowMultipleVacationRequest { get; set; }
        public bool WFVacShowOtherBalance { get; set; }
        public bool WFAirTicketRequired { get; set; }
        public bool WFSalaryAdvanceRequired { get; set; }
        public bool WFShowIsBridge { get; set; }
    }
}
