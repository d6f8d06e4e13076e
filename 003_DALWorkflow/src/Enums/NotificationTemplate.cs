/*
 * Notification template codes 1 to 6: three sign outcomes, then three resignation outcomes.
 */
namespace DAL.Workflow
{
    public enum NotificationTemplate
    {
        SignConfirmation = 1,
        SignRefuse = 2,
        SignInverse = 3,
        ResignationRequestApprovedOrInverse = 4,
        ResignationRequestRejected = 5,
        ResignationRequestSigned = 6
    }
}
