/*
 * Turn codes in the Enums namespace: 0 for AutoRequest, 2 for OthersApprovals.
 */
namespace DAL.Workflow.Enums
{
    public enum UserTurn
    {
        AutoRequest = 0,
        OthersApprovals = 2
    }
}
