/*
 * Track turn codes: 0 for current and 2 for next, with no member at 1.
 */
namespace DAL.Workflow
{
    public enum TrackTurns
    {
        Current = 0,
        Next = 2
    }
}
