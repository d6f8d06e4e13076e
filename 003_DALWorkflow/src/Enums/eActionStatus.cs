/*
 * One action status code, WaitingOthers, at 0, which is also the default.
 */
namespace DAL.Workflow
{
    public enum eActionStatus
    {
        WaitingOthers = 0
    }
}
