namespace Models.Workflow.FinancialRequests.Dto
{
    /// <summary>Result of IFinancialPaymentHrRequestAppService.GetFinancialPaymentHRRequestDetails; no code reads its members yet.</summary>
    public class FinancialPaymentHRReqtCustomDetailsDto
    {
    }
}
