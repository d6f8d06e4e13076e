/*
 * One template code, SendToApproval, with the value 1.
 */
namespace DAL.Workflow
{
    public enum NotificationTemplateCode
    {
        SendToApproval = 1
    }
}
