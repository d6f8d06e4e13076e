/*
 * Notification kinds: 1 for an approval request, 2 for an answer.
 */
namespace DAL.Workflow
{
    public enum WFNotificationTypes
    {
        RequestApprovalNotification = 1,
        RequestAnsweringNotification = 2
    }
}
