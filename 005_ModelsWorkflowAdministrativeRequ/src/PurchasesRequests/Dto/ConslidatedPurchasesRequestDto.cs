/*
 * A consolidated purchases request row linked to a master request, with a flag for whether a
 * purchases order exists.
 */
namespace Models.Workflow.PurchasesRequests.Dto
{
    public class ConslidatedPurchasesRequestDto
    {
        public int ConslidatedPurchasesRequestCode { get; set; }
        public int MasterRequestCode { get; set; }
        public bool HasPurchasesOrder { get; set; }
    }
}
