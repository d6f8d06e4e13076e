/*
 * Links a bonus type to a penalty category, with a blocking flag and an optional month count.
 */
namespace Models.Workflow.BasicData.Dto
{
    public class BonusTypePenaltyDto
    {
        public int BonusTypeCode { get; set; }
        public int PenaltyCategoryCode { get; set; }
        public bool PreventFromBonus { get; set; }
        public int? BonusAfterMonthsCount { get; set; }
    }
}
