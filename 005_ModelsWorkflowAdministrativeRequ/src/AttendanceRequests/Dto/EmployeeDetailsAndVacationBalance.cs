/*
 * Carries an employee's vacation balances, each as a double, alongside the hiring date and the
 * position name in two forms.
 */
namespace Models.Workflow.AttendanceRequests.Dto
{
    public class EmployeeDetailsAndVacationBalance
    {
        public double Anual { get; set; }
        public double DayOff { get; set; }
        public double Holiday { get; set; }
        public double Other { get; set; }
        /// <summary>
        /// Each After value pairs with the same-named balance above it.
        /// </summary>
        public double AnualAfter { get; set; }
        public double DayOffAfter { get; set; }
        public double HolidayAfter { get; set; }
        public double OtherAfter { get; set; }
        public string HiringDate { get; set; }
        public string HiringDateHijri { get; set; }
        public string Position_Name { get; set; }
        public string Position_ArabicName { get; set; }
        public bool IsVacationCollectCodeValid { get; set; }
    }
}
