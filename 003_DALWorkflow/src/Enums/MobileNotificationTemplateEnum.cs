/*
 * Resignation push template codes: 1 for submit, 2 for action.
 */
namespace DAL.Workflow
{
    public enum MobileNotificationTemplateEnum
    {
        SubmitResignation = 1,
        ActionResignation = 2
    }
}
