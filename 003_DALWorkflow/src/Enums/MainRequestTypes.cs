/*
 * Request kind codes: 0 for a normal request, 1 for a cancellation.
 */
namespace DAL.Workflow
{
    public enum MainRequestTypes
    {
        Normal = 0,
        Cancellation = 1
    }
}
