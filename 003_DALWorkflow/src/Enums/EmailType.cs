/*
 * Compensation day-of-rest mail types: 1 is the request, and 2 to 4 are its follow-up actions.
 */
namespace DAL.Workflow
{
    public enum EmailType
    {
        AttendanceCompensationDayOfRest = 1,
        AttendanceCompensationDayOfRestApproveAction = 2,
        AttendanceCompensationDayOfRestRefuseAction = 3,
        AttendanceCompensationDayOfRestConvertActionAmmend = 4
    }
}
