/*
 * Gives the Individual approver type the code 1, its only member.
 */
namespace DAL.Workflow
{
    public enum ApprovalSetupStepAndApproverType
    {
        Individual = 1
    }
}
