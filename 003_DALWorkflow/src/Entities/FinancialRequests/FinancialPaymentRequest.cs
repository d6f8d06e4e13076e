/*
 * Financial payment request: payment type, optional invoice number and amount, and optional cost
 * center, with references to the master request, FinancialPaymentType and WfCostCenter. Because
 * CostCenterCode is nullable, a payment can exist without a cost center.
 */
using DAL.Workflow.Entities.BasicData;

namespace DAL.Workflow.Entities.FinancialRequests
{
    public partial class FinancialPaymentRequest
    {
        public int MasterRequestCode { get; set; }
        public int FinancialPaymentTypeCode { get; set; }
        public string InvoiceNumber { get; set; }
        public double? InvoiceAmount { get; set; }
        public int? CostCenterCode { get; set; }

        public virtual WfMasterRequest MasterRequestCodeNavigation { get; set; }
        public virtual FinancialPaymentType FinancialPaymentTypeCodeNavigation { get; set; }
        public virtual WfCostCenter CostCenterCodeNavigation { get; set; }
    }
}
