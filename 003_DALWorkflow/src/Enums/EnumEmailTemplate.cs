/*
 * Mail template codes 1 to 12, in four blocks of three with one block per request kind. The order
 * inside a block differs: promotion puts rejected before approved, while disclaimer and vacation
 * put approved before refuse.
 */
namespace DAL.Workflow
{
    public enum EnumEmailTemplate
    {
        TemplatePromotionRequestRequested = 1,
        TemplatePromotionRequestRejected = 2,
        TemplatePromotionRequestApproved = 3,
        PermissionRequestSentBySignatoryEmail = 4,
        PermissionRequestRefusedBySignatoryEmail = 5,
        PermissionRequestAcceptedBySignatoryEmail = 6,
        NotifyCommenRequestForDisclaimer = 7,
        ApprovedCommenRequestForDisclaimer = 8,
        RefuseCommenRequestForDisclaimer = 9,
        NotifyVacationRequestWithoutTicket = 10,
        ApprovedVacationRequestWithoutTicket = 11,
        RefuseVacationRequestWithoutTicket = 12
    }
}
