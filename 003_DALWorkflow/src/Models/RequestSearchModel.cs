/*
 * Carries the search criteria and paging request of the workflow request lists. Each nullable
 * field or filled string narrows a search only when set. The boolean flag groups choose which
 * department, HR and signature states pass. The academic request search reads the creation and
 * request date ranges, main type, employee, user, general type, organization codes and department
 * flags. It passes PagingRequest on to ToPagingResult.
 */
using System;
using DALTATO.ExtensionMethods.Paging;

namespace DAL.Workflow.Models
{
    /// <summary>
    /// Search criteria of the request lists, mapped from RequestSearchDto.
    /// </summary>
    public class RequestSearchModel : IPagingSearch
    {
        public PagingRequest PagingRequest { get; set; }
        public bool IsQuickSearch { get; set; }
        public string SrchQuickSearch { get; set; }
        public int? SrchUserId { get; set; }
        public int? SrchEmployeeId { get; set; }
        /// <summary>
        /// The request type code (WF_RequestType), compared with RequestType/BusinessRequest values.
        /// </summary>
        public int SrchRequestType { get; set; }
        public int? SrchMainType { get; set; }
        public int? SrchRequestStatus { get; set; }
        public long? SrchMasterRequestCode { get; set; }
        public int? SrcGeneralTypeCode { get; set; }
        public string SrchSection { get; set; }
        public string SrchDepartment { get; set; }
        public string SrchDivision { get; set; }
        public DateTime? FromCreationDate { get; set; }
        public DateTime? ToCreationDate { get; set; }
        public DateTime? FromRequestDate { get; set; }
        public DateTime? ToRequestDate { get; set; }
        public DateTime? SrchSignatureFromDate { get; set; }
        public DateTime? SrchSignatureToDate { get; set; }
        /// <summary>
        /// In the academic request search these three Dept flags are ORed, so leaving all three
        /// false returns no rows at all.
        /// </summary>
        public bool DeptPending { get; set; }
        public bool DeptAccepted { get; set; }
        public bool DeptRefused { get; set; }
        public bool HRPending { get; set; }
        public bool HRAccepted { get; set; }
        public bool HRRefused { get; set; }
        public bool SignaturePending { get; set; }
        public bool SignatureAccepted { get; set; }
        public bool SignatureRefused { get; set; }
        public bool SignaturePendingHaveOldSignature { get; set; }
    }
}
