namespace DAL.Workflow.Enums
{
    public enum UserTurn
    {
        AutoRequest = 1,
        OthersApprovals = 2
    }
}
