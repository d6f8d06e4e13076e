/*
 * Signature step codes 1 and 2; no member is 0, so the default value has no name.
 */
namespace DAL.Workflow
{
    public enum OverTimeSignatureSteps
    {
        Closed = 1,
        NotPending = 2
    }
}
