/*
 * A penalty category's code and name with a PenaltiesCount integer.
 */
namespace Models.Workflow.FinancialRequests.Dto
{
    public class PromotionPenaltyCategoryDto
    {
        public int PenaltyCategoryCode { get; set; }
        public string PenaltyCategoryName { get; set; }
        public int PenaltiesCount { get; set; }
    }
}
