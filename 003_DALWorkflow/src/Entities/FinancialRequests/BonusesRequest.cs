/*
 * A bonus request tied to a master request: bonus type, optional amount, month and year as
 * separate integers, and an IsFromAppraisal flag. It carries references to the master request and
 * the BonusType.
 */
using DAL.Workflow.Entities.BasicData;

namespace DAL.Workflow.Entities.FinancialRequests
{
    public partial class BonusesRequest
    {
        public int MasterRequestCode { get; set; }
        public int BonusTypeCode { get; set; }
        public double? BonusAmount { get; set; }
        public int BonusMonth { get; set; }
        public int BonusYear { get; set; }
        public bool IsFromAppraisal { get; set; }

        public virtual WfMasterRequest MasterRequestCodeNavigation { get; set; }
        public virtual BonusType BonusTypeCodeNavigation { get; set; }
    }
}
