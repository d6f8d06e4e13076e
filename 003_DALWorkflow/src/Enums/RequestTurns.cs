/*
 * Turn codes: First is 0 and Second is 2, with no member at 1.
 */
namespace DAL.Workflow
{
    public enum RequestTurns
    {
        First = 0,
        Second = 2
    }
}
