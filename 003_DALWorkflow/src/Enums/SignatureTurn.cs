namespace DAL.Workflow
{
    public enum SignatureTurn
    {
        NextTurn = 1,
        CurrentTurn = 2,
        ActionTaken = 1,
        NotPendingYourTurn = 2,
        Pending = 0
    }
}
