/*
 * Links a promotion request to one position condition by code, with a reference to the
 * PositionCondition.
 */
using DAL.Workflow.Entities.BasicData;

namespace DAL.Workflow.Entities.FinancialRequests
{
    public partial class PromotionRequestCondition
    {
        public int PromotionRequestConditionCode { get; set; }
        public int PromotionRequestCode { get; set; }
        public int PositionConditionCode { get; set; }

        public virtual PositionCondition PositionConditionCodeNavgation { get; set; }
    }
}
