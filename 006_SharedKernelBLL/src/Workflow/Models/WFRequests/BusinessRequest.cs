namespace SharedKernel.Workflow.Models.WFRequests
{
    /// <summary>
    /// Request type ids (WF_RequestType.RequestTypeId) of the business requests whose details a
    /// signature search loads. 15, 26 and 65 are the ids the services search with; the others must
    /// match the same table.
    /// </summary>
    public enum BusinessRequest
    {
        GeneralRequest = 1,
        Vehicles = 8,
        Maintenance = 9,
        letters = 10,
        PrintCard = 11,
        MedicalInquiry = 12,
        ResidenceRequest = 13,
        BonusesRequest = 15,
        FinancialPaymentRequest = 16,
        FinancialPaymentHrRequests = 17,
        TransferRequest = 20,
        BackToWork = 21,
        ChangeData = 22,
        NewJobRequest = 26,
        JobOffer = 27,
        AssignmentRequests = 28,
        RenewContractRequest = 29,
        HousingEmployeeRequest = 30,
        SocialCareRequest = 65
    }
}
