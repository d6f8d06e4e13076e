/*
 * Maps request kinds to their RequestType codes, so a value of either enum can be cast to the
 * other through its number. Adding a kind means adding a member that casts its RequestType member.
 */
namespace DAL.Workflow
{
    /// <summary>
    /// Request types whose master request carries a detail navigation; the codes equal the
    /// matching <see cref="RequestType"/> codes.
    /// </summary>
    public enum BusinessRequest
    {
        /// <summary>
        /// Casting through int keeps each value equal to its RequestType counterpart; for example,
        /// (int)BusinessRequest.Vehicles equals (int)RequestType.VehicleRequest.
        /// </summary>
        GeneralRequest = (int)RequestType.General,
        Vehicles = (int)RequestType.VehicleRequest,
        /// <summary>
        /// JobOffer is the only member set by a literal, 53, rather than from RequestType, so it
        /// does not follow a change to the RequestType codes.
        /// </summary>
        JobOffer = 53,
        Maintenance = (int)RequestType.Maintenance,
        BackToWork = (int)RequestType.BackToWork,
        ChangeData = (int)RequestType.ChangeEmployeeData,
        letters = (int)RequestType.IntroductionLetter,
        MedicalInquiry = (int)RequestType.MedicalInquiry,
        PrintCard = (int)RequestType.PrintBusinessCard,
        ResidenceRequest = (int)RequestType.Residence,
        BonusesRequest = (int)RequestType.Bonus,
        FinancialPaymentHrRequests = (int)RequestType.FinancialPaymentHrRequest,
        FinancialPaymentRequest = (int)RequestType.FinancialPayment,
        NewJobRequest = (int)RequestType.NewJob,
        TransferRequest = (int)RequestType.TransferRequestFromDepartment,
        AssignmentRequests = (int)RequestType.AssignmentRequest,
        RenewContractRequest = (int)RequestType.RenewContractRequest,
        HousingEmployeeRequest = (int)RequestType.HousingEmployeeRequest,
        SocialCareRequest = (int)RequestType.SocialCareRequest
    }
}
