/*
 * Turn codes with aliases: 0 for current or pending, 1 for taken, and 2 for next.
 */
namespace DAL.Workflow
{
    public enum SignatureTurn
    {
        NextTurn = 2,
        CurrentTurn = 0,
        ActionTaken = 1,
        NotPendingYourTurn = 2,
        Pending = 0
    }
}
