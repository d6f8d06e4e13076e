/*
 * One state code, OnQueue, with the value 1.
 */
namespace DAL.Workflow
{
    public enum RequestCurrentState
    {
        OnQueue = 1
    }
}
