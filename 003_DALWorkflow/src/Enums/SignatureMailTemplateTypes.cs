/*
 * Signature mail template codes: 1 for previous approval, 2 for previous rejection.
 */
namespace DAL.Workflow
{
    public enum SignatureMailTemplateTypes
    {
        PreviousSignatoryRequestApproved = 1,
        PreviousSignatoryRequestRejected = 2
    }
}
