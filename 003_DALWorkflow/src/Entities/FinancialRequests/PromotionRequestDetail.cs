/*
 * An amount line for a promotion request: BandCode with required OldAmount and NewAmount doubles
 * and a Basis reference. No difference between the two amounts is stored.
 */
using DAL.Workflow.Entities.BasicData;

namespace DAL.Workflow.Entities.FinancialRequests
{
    public partial class PromotionRequestDetail
    {
        public int PromotionRequestDetailCode { get; set; }
        public int PromotionRequestCode { get; set; }
        public int BandCode { get; set; }
        public double OldAmount { get; set; }
        public double NewAmount { get; set; }

        public virtual Basis BasisCodeNavigation { get; set; }
    }
}
