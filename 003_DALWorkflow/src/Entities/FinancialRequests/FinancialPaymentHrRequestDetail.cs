/*
 * A detail row pairing a MasterRequestCode with a CostCenterCode and its WfCostCenter reference.
 */
using DAL.Workflow.Entities.BasicData;

namespace DAL.Workflow.Entities.FinancialRequests
{
    public partial class FinancialPaymentHrRequestDetail
    {
        public int MasterRequestCode { get; set; }
        public int CostCenterCode { get; set; }

        public virtual WfCostCenter CostCenterCodeNavigation { get; set; }
    }
}
