/*
 * Notification template codes 1 to 3 for approved, rejected and action messages.
 */
namespace DAL.Workflow
{
    public enum EnumNotificationTemplate
    {
        TemplateRequestApprovedNotification = 1,
        TemplateRequestRejectedNotification = 2,
        TemplateRequestActionNotification = 3
    }
}
