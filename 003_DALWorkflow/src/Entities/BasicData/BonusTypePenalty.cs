/*
 * Pairs a bonus type with a penalty category, with a prevent flag and an optional month count.
 */
namespace DAL.Workflow.Entities.BasicData
{
    public partial class BonusTypePenalty
    {
        public int BonusTypeCode { get; set; }
        public int PenaltyCategoryCode { get; set; }
        public bool PreventFromBonus { get; set; }
        public int? BonusAfterMonthsCount { get; set; }
    }
}
