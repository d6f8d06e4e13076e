/*
 * A purchases request tied to a master request and a cost center. ConslidatedPurchasesRequestCode
 * is nullable, so it stays null when no consolidated record is linked.
 */
namespace DAL.Workflow.Entities.PurchasesRequests
{
    public partial class PurchasesRequest
    {
        public int PurchasesRequestCode { get; set; }
        public int MasterRequestCode { get; set; }
        public int CostCenterCode { get; set; }
        public int? ConslidatedPurchasesRequestCode { get; set; }

        public virtual WfMasterRequest MasterRequestCodeNavigation { get; set; }
    }
}
