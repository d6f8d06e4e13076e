/*
 * Turn codes: 0 for current, 1 for taken, and three aliases that all share 2.
 */
namespace DAL.Workflow
{
    public enum Turn
    {
        CurrentTurn = 0,
        NextTurn = 2,
        Taken = 1,
        NotificationOnly = 2,
        NotInTurn = 2
    }
}
