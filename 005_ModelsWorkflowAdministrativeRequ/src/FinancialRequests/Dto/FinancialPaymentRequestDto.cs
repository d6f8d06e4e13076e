/*
 * A financial payment request row keyed by MasterRequestCode. The payment type and the cost center
 * each appear three ways: as a code, as a display name and as a Navigation object. CostCenterCode
 * is nullable, so a payment may carry no cost center.
 */
using Models.Workflow.BasicData.Dto;

namespace Models.Workflow.FinancialRequests.Dto
{
    public class FinancialPaymentRequestDto
    {
        public int MasterRequestCode { get; set; }
        public int FinancialPaymentTypeCode { get; set; }
        public string FinancialPaymentTypeName { get; set; }
        public string InvoiceNumber { get; set; }
        /// <summary>
        /// InvoiceAmount is nullable, so an invoice with no amount reads as null, not zero.
        /// </summary>
        public double? InvoiceAmount { get; set; }
        public int? CostCenterCode { get; set; }
        public string CostCenterName { get; set; }
        public WfMasterRequestDto MasterRequestCodeNavigation { get; set; }
        public FinancialPaymentTypeDto FinancialPaymentTypeCodeNavigation { get; set; }
        public CostCenterDto CostCenterCodeNavigation { get; set; }
    }
}
