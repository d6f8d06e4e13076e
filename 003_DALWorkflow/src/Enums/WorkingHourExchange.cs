/*
 * Hour exchange codes 1 to 3; NoHourWillBeExchanged is the last.
 */
namespace DAL.Workflow
{
    public enum WorkingHourExchange
    {
        OthersortheAttendanceRecord = 1,
        ShiftHourstoExchange = 2,
        NoHourWillBeExchanged = 3
    }
}
