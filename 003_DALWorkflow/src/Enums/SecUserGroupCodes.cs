/*
 * One user group code, HR_DayOff, with the value 1.
 */
namespace DAL.Workflow
{
    public enum SecUserGroupCodes
    {
        HR_DayOff = 1
    }
}
