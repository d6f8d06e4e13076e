/*
 * Objection kinds: 0 for the main request, 1 for a cancellation.
 */
namespace DAL.Workflow
{
    public enum RequestObjectionType
    {
        Main = 0,
        Cancellation = 1
    }
}
