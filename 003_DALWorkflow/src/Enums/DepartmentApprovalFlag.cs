/*
 * Holds one flag code, NotImmediateAssignment, with the value 1.
 */
namespace DAL.Workflow
{
    public enum DepartmentApprovalFlag
    {
        NotImmediateAssignment = 1
    }
}
