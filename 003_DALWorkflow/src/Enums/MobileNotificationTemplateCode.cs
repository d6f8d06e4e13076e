/*
 * Penalty push template codes: 1 for cancellation, 2 for a new request.
 */
namespace DAL.Workflow
{
    public enum MobileNotificationTemplateCode
    {
        NotificationForCancelationWFPenalty = 1,
        AddWFPenaltyRequest = 2
    }
}
