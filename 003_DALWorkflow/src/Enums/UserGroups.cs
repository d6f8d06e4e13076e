/*
 * User group codes: 1 for IND_Employee, 2 for HRStaff.
 */
namespace DAL.Workflow
{
    public enum UserGroups
    {
        IND_Employee = 1,
        HRStaff = 2
    }
}
