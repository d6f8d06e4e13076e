/*
 * Notification type codes 1 to 19, each unique. Codes 11 to 16 pair each compensation day outcome
 * with a FinalSig variant one above it; for example, RequestApproved_NoCompensationDay is 11 and
 * its FinalSig form is 12.
 */
namespace DAL.Workflow
{
    public enum NotificationType
    {
        News = 1,
        Inverse = 2,
        Accepted = 3,
        Refused = 4,
        ApprovedForDiclaimerRequstSig = 5,
        ApprovedNotifyManager = 6,
        RefuseForDisclaimerRequstSig = 7,
        RefuseNotifyManager = 8,
        NotifyManagerForDisclaimerRequstSig = 9,
        NotifyManager = 10,
        RequestApproved_NoCompensationDay = 11,
        RequestApproved_NoCompensationDayFinalSig = 12,
        RequestDenied_NoCompensationDay = 13,
        RequestDenied_NoCompensationDayFinalSig = 14,
        ApproveNow_NoCompensationDay = 15,
        ApproveNow_NoCompensationDayFinalSig = 16,
        RequestAccepted = 17,
        RequestRefused = 18,
        RequestCreated = 19
    }
}
