namespace DAL.Workflow
{
    public enum SignatureTurn
    {
        NextTurn = 1,
        CurrentTurn = 2,
        ActionTaken = 3,
        NotPendingYourTurn = 4,
        Pending = 5
    }
}
