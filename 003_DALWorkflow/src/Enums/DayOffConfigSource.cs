/*
 * Day-off config source codes 1 to 3; RepositoryLookups uses the same numbers.
 */
namespace DAL.Workflow
{
    public enum DayOffConfigSource
    {
        AttendanceTimetable = 1,
        AttendanceFixedAll = 2,
        HRApp = 3
    }
}
