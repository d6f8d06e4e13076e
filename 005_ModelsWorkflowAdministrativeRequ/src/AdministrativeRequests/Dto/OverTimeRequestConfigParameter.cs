/*
 * Flags are bools and hour counts are numbers, with no initializers, so any setting left unread
 * stays false or zero.
 */
namespace Models.Workflow.AdministrativeRequests.Dto
{
    /// <summary>
    /// The overtime settings of the ConfigParameter table, read together.
    /// </summary>
    public class OverTimeRequestConfigParameter
    {
        /// <summary>
        /// The minimum count is an int while the maximum is a double, so only the maximum can hold
        /// a fractional number of hours.
        /// </summary>
        public int WFMinOverTimeHoursCount { get; set; }
        public double WFMaxOverTimeHoursCount { get; set; }
        public int WFStartPeriodTransaction { get; set; }
        public int WFMethodOFCalculateOvertime { get; set; }
        public bool WFChangeOvertimeTrack { get; set; }
        public double WFOverTimeHoursCountForChangeTrack { get; set; }
        public bool WFCanShowCost { get; set; }
        public bool WFDependsOnTheMonthOfClosure { get; set; }
        public bool WFRequstOverTimeBeforeToday { get; set; }
        public bool WFDisplayOverTimeRequestToDate { get; set; }
        public double WFOverTimeNumberShiftHours { get; set; }
        public bool WFCheckEligibilityBeforeOverTimeRequest { get; set; }
    }
}
