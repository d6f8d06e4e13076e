/*
 * One band line of a promotion: the band code and name, the old and new amounts, EffectAmountValue
 * and a StatusColor string.
 */
namespace Models.Workflow.FinancialRequests.Dto
{
    public class PromotionRequestDetailDto
    {
        public int BandCode { get; set; }
        public string BandName { get; set; }
        public double OldAmount { get; set; }
        public double NewAmount { get; set; }
        public double EffectAmountValue { get; set; }
        public string StatusColor { get; set; }
    }
}
