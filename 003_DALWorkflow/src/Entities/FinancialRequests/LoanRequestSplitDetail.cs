/*
 * Split detail of a loan request: optional percentage and CalculateNumber, an installment flag,
 * optional maximum and actual installment counts, and a required Period and PYear.
 */
namespace DAL.Workflow.Entities.FinancialRequests
{
    public partial class LoanRequestSplitDetail
    {
        public long LoanRequestSplitDetailId { get; set; }
        public long LoanRequestId { get; set; }
        public double? LoanPercentage { get; set; }
        public int? CalculateNumber { get; set; }
        public bool IsInstallment { get; set; }
        public int? MaxInstallmentsCount { get; set; }
        public int? InstallmentsCount { get; set; }
        public int Period { get; set; }
        public int PYear { get; set; }
    }
}
