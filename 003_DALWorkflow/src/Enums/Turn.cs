namespace DAL.Workflow
{
    public enum Turn
    {
        CurrentTurn = 0,
        NextTurn = 2,
        Taken = 3,
        NotificationOnly = 4,
        NotInTurn = 2
    }
}
