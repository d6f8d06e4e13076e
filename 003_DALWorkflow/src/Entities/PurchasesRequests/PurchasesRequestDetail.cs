
/*
 * A detail row linking its own code to a PurchasesRequestCode.
 */
namespace DAL.Workflow.Entities.PurchasesRequests
{
    public partial class PurchasesRequestDetail
    {
        public int PurchasesRequestDetailCode { get; set; }
        public int PurchasesRequestCode { get; set; }
    }
}
