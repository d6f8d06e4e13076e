/*
 * Turn type codes: 1 for done, 2 for waiting.
 */
namespace DAL.Workflow
{
    public enum SignatureTurnType
    {
        Done = 1,
        Waiting = 2
    }
}
