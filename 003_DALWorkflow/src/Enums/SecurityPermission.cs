/*
 * One permission code, WFUserCanEditLateRequest, with the value 1.
 */
namespace DAL.Workflow
{
    public enum SecurityPermission
    {
        WFUserCanEditLateRequest = 1
    }
}
