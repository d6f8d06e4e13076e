/*
 * A detail line's code with the code of the purchases request it belongs to.
 */
namespace Models.Workflow.PurchasesRequests.Dto
{
    public class PurchasesRequestDetailDto
    {
        public int PurchasesRequestDetailCode { get; set; }
        public int PurchasesRequestCode { get; set; }
    }
}
