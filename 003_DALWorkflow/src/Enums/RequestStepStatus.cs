/*
 * One step status code, RequestNotYetCompleted, equal to 1.
 */
namespace DAL.Workflow
{
    public enum RequestStepStatus
    {
        RequestNotYetCompleted = 1
    }
}
