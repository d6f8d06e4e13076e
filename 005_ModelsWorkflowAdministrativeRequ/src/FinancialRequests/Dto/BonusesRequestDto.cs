/*
 * A bonus request row keyed by MasterRequestCode. BonusTypeCode points to a bonus type, and the
 * two Navigation members carry the linked master request and bonus type objects.
 */
using Models.Workflow.BasicData.Dto;

namespace Models.Workflow.FinancialRequests.Dto
{
    public class BonusesRequestDto
    {
        public int MasterRequestCode { get; set; }
        public int BonusTypeCode { get; set; }
        public double? BonusAmount { get; set; }
        public int BonusMonth { get; set; }
        public int BonusYear { get; set; }
        public bool IsFromAppraisal { get; set; }
        public WfMasterRequestDto MasterRequestCodeNavigation { get; set; }
        public BonusTypeDto BonusTypeCodeNavigation { get; set; }
    }
}
