/*
 * A financial payment request identified by MasterRequestCode, with a cost center code, the
 * HirarchyCode string, the master request reference and a set of detail rows.
 */
using System.Collections.Generic;

namespace DAL.Workflow.Entities.FinancialRequests
{
    public partial class FinancialPaymentHrRequest
    {
        /// <summary>
        /// Starts the detail set empty, so rows can be added to a new request right away.
        /// </summary>
        public FinancialPaymentHrRequest()
        {
            FinancialPaymentHrRequestDetails = new HashSet<FinancialPaymentHrRequestDetail>();
        }

        public int MasterRequestCode { get; set; }
        public int CostCenterCode { get; set; }
        public string HirarchyCode { get; set; }

        public virtual WfMasterRequest MasterRequestCodeNavigation { get; set; }
        public virtual ICollection<FinancialPaymentHrRequestDetail> FinancialPaymentHrRequestDetails { get; set; }
    }
}
