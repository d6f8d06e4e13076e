/*
 * Turn codes: 1 for done, 2 for future, with no member at 0.
 */
namespace DAL.Workflow
{
    public enum eTurn
    {
        Done = 1,
        Future = 2
    }
}
