/*
 * Turn codes: 0 for pending, 1 for action taken, 2 for not pending.
 */
namespace DAL.Workflow
{
    public enum RequestSignatureTurn
    {
        ActionTaken = 1,
        NotPending = 2,
        Pending = 0
    }
}
