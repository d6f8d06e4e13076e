/*
 * Priority codes: 1 for action taken, 2 for waiting, with no member at 0.
 */
namespace DAL.Workflow
{
    public enum SignaturePriority
    {
        ActionTaken = 1,
        Waiting = 2
    }
}
