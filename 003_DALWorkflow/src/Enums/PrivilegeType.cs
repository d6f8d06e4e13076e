/*
 * Privilege codes 1 to 3 for PM user, employee and committee member.
 */
namespace DAL.Workflow
{
    public enum PrivilegeType
    {
        PMUser = 1,
        Employee = 2,
        CommitteeMember = 3
    }
}
