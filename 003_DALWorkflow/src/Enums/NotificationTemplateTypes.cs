/*
 * Template types 1 to 3 for approval, rejection and creation.
 */
namespace DAL.Workflow
{
    public enum NotificationTemplateTypes
    {
        RequestApproval = 1,
        RequestRejection = 2,
        RequestCreation = 3
    }
}
