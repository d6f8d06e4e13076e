/*
 * An assignment request row keyed by MasterRequestCode. It holds status, type, general type and
 * section codes, an optional subcontract, band, currency and amount, and a contract date range.
 * Linked records also come as Navigation objects, with ContractNavigation paired to
 * SubContractCode.
 */
using System;

namespace Models.Workflow.RecruitRequests.Dto
{
    public class AssignmentRequestDto
    {
        public int MasterRequestCode { get; set; }
        public int AssignmentStatusCode { get; set; }
        public int AssignmentTypeCode { get; set; }
        public byte GeneralTypeCode { get; set; }
        public string SectionCode { get; set; }
        public int? SubContractCode { get; set; }
        public int? BandCode { get; set; }
        public int? CurrencyCode { get; set; }
        public double? Amount { get; set; }
        /// <summary>
        /// Nothing here checks that ContractStartDate is not after ContractEndDate.
        /// </summary>
        public DateTime ContractStartDate { get; set; }
        public DateTime ContractEndDate { get; set; }
        public WfMasterRequestDto MasterRequestCodeNavigation { get; set; }
        public SectionDto SectionCodeNavigation { get; set; }
        public GeneralTypesDto GeneralTypeCodeNavigation { get; set; }
        public EmployeesSubContractDto ContractNavigation { get; set; }
        public CurrencyDto CurrencyNavigation { get; set; }
    }
}
