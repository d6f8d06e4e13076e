/*
 * A consolidated purchases record tied to a master request, with a HasPurchasesOrder flag and the
 * master request reference.
 */
namespace DAL.Workflow.Entities.PurchasesRequests
{
    public partial class ConslidatedPurchasesRequest
    {
        public int ConslidatedPurchasesRequestCode { get; set; }
        public int MasterRequestCode { get; set; }
        public bool HasPurchasesOrder { get; set; }

        public virtual WfMasterRequest MasterRequestCodeNavigation { get; set; }
    }
}
