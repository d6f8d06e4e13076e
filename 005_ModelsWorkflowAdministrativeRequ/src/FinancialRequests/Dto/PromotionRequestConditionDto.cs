/*
 * A position condition attached to a promotion request, with its name, a mandatory flag, an
 * optional category code and a flag for whether it is selected.
 */
namespace Models.Workflow.FinancialRequests.Dto
{
    public class PromotionRequestConditionDto
    {
        public int PromotionRequestCode { get; set; }
        public int PositionConditionCode { get; set; }
        public string ConditionName { get; set; }
        public bool IsMandatory { get; set; }
        public int? ConditionCategoryCode { get; set; }
        public bool IsSelected { get; set; }
    }
}
