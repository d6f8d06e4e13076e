/*
 * An HR financial payment row keyed by MasterRequestCode, with a cost center code, the
 * HirarchyCode string and the linked master request object.
 */
namespace Models.Workflow.FinancialRequests.Dto
{
    public class FinancialPaymentHrRequestDto
    {
        public int MasterRequestCode { get; set; }
        public int CostCenterCode { get; set; }
        public string HirarchyCode { get; set; }
        public WfMasterRequestDto MasterRequestCodeNavigation { get; set; }
    }
}
