/*
 * An assignment request tied to a master request: status and type codes, a byte GeneralTypeCode,
 * SectionCode, optional sub-contract, band, currency and amount, and contract start and end dates.
 * It references the master request, section, general type, sub-contract, basis and currency.
 */
using DAL.Workflow.Entities.BasicData;
using System;

namespace DAL.Workflow.Entities.RecruitRequests
{
    public partial class AssignmentRequest
    {
        public int MasterRequestCode { get; set; }
        public int AssignmentStatusCode { get; set; }
        public int AssignmentTypeCode { get; set; }
        public byte GeneralTypeCode { get; set; }
        public string SectionCode { get; set; }
        /// <summary>
        /// Each optional code has a reference with a different name below (ContractNavigation,
        /// BasisNavigation, CurrencyNavigation). Nothing here links a code to its reference.
        /// </summary>
        public int? SubContractCode { get; set; }
        public int? BandCode { get; set; }
        public int? CurrencyCode { get; set; }
        public double? Amount { get; set; }
        public DateTime ContractStartDate { get; set; }
        public DateTime ContractEndDate { get; set; }

        public virtual WfMasterRequest MasterRequestCodeNavigation { get; set; }
        public virtual Section SectionCodeNavigation { get; set; }
        public virtual GeneralTypes GeneralTypeCodeNavigation { get; set; }
        public virtual EmployeesSubContract ContractNavigation { get; set; }
        public virtual Basis BasisNavigation { get; set; }
        public virtual Currency CurrencyNavigation { get; set; }
    }
}
