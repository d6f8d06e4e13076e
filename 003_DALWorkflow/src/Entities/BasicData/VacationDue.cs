/*
 * Vacation balance row for one employee and year, identified by EmployeeCode and Year. Every other
 * member is a nullable double, so a figure that was never set reads as null rather than zero.
 */
namespace DAL.Workflow.Entities.BasicData
{
    public partial class VacationDue
    {
        public int EmployeeCode { get; set; }
        public int Year { get; set; }
        /// <summary>
        /// The figures fall into groups sharing the suffixes Annual, DayOff and Other, plus
        /// PHolidays, and nothing here relates them. Because C# lifted arithmetic turns any null
        /// operand into null, TAnnual 30 plus a null Open_Balanc gives null, not 30.
        /// </summary>
        public double? TAnnual { get; set; }
        public double? Open_Balanc { get; set; }
        public double? PYB2 { get; set; }
        public double? PYB3 { get; set; }
        public double? PYB4 { get; set; }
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
