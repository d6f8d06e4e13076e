/*
 * Template codes 1 to 3 for approve, reject and create events.
 */
namespace DAL.Workflow
{
    public enum NotificationTemplates
    {
        OnApprove = 1,
        OnReject = 2,
        OnCreated = 3
    }
}
