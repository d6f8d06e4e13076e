
/*
 * Holds vacation balance figures for one employee in one year and period. They are nullable
 * doubles, so a missing figure stays distinct from zero.
 */
namespace DAL.Workflow.Entities.AttendanceRequests
{
    public partial class VacationsBalances
    {
        public int EmployeeCode { get; set; }
        public int PYear { get; set; }
        public int Period { get; set; }
        /// <summary>
        /// Annual has five figures, including TAnnual. DayOff and Other have four each, and
        /// holidays have only PHolidays.
        /// </summary>
        public double? TAnnual { get; set; }
        public double? PAnnual { get; set; }
        public double? DueAnnual { get; set; }
        public double? CAnnual { get; set; }
        public double? DisAnnual { get; set; }
        public double? PDayOff { get; set; }
        public double? DueDayOff { get; set; }
        public double? CDayOff { get; set; }
        public double? DisDayOff { get; set; }
        public double? PHolidays { get; set; }
        public double? POther { get; set; }
        public double? DueOther { get; set; }
        public double? COther { get; set; }
        public double? DisOther { get; set; }
    }
}
