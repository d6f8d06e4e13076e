/*
 * Overtime type codes 1 to 5: two before the day shift, then three after it.
 */
namespace DAL.Workflow
{
    public enum OverTimeTypes
    {
        EgyptianLowBeforeDayShift = 1,
        EgyptianLowBeforeDayShiftTo = 2,
        EgyptianLowAfterDayShiftHoliday = 3,
        EgyptianLowAfterDayShiftDayOff = 4,
        EgyptianLowAfterDayShiftTo = 5
    }
}
