/*
 * Residence request details for one WfMasterRequest: a required ResidenceType, up to five optional
 * fees, an optional expiry date and a payment number.
 */
using System;
using DAL.Workflow.Entities.BasicData;

namespace DAL.Workflow.Entities.AdministrativeRequests
{
    public partial class ResidenceRequest
    {
        public int MasterRequestCode { get; set; }
        public int ResidenceTypeCode { get; set; }
        /// <summary>
        /// Fee1 through Fee5 are separate nullable decimals; no total is computed here.
        /// </summary>
        public decimal? Fee1 { get; set; }
        public decimal? Fee2 { get; set; }
        public decimal? Fee3 { get; set; }
        public decimal? Fee4 { get; set; }
        public decimal? Fee5 { get; set; }
        public DateTime? ResidenceExpireDate { get; set; }
        public string PaymentNo { get; set; }

        public virtual WfMasterRequest MasterRequestCodeNavigation { get; set; }
        public virtual ResidenceType ResidenceTypeCodeNavigation { get; set; }
    }
}
