/*
 * A purchases request row linked to a master request and a cost center.
 * ConslidatedPurchasesRequestCode is nullable, so a row need not point to a consolidated request.
 */
namespace Models.Workflow.PurchasesRequests.Dto
{
    public class PurchasesRequestDto
    {
        public int PurchasesRequestCode { get; set; }
        public int MasterRequestCode { get; set; }
        public int CostCenterCode { get; set; }
        public int? ConslidatedPurchasesRequestCode { get; set; }
    }
}
