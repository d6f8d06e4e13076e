/*
 * A loan request for EmployeeId: loan type, request date as a Gregorian date and a Hijri string,
 * amount, installment count, optional guarantor and period, track and approval state, closure and
 * audit fields. It references the employee, the creating user and the request status, and holds
 * its signature and split-detail rows.
 */
using System;
using System.Collections.Generic;

namespace DAL.Workflow.Entities.FinancialRequests
{
    public partial class LoanRequest
    {
        /// <summary>
        /// Starts both child sets empty, so signatures and split details can be added to a new
        /// request without null checks.
        /// </summary>
        public LoanRequest()
        {
            LoanRequestSignatures = new HashSet<LoanRequestSignature>();
            LoanRequestSplitDetails = new HashSet<LoanRequestSplitDetail>();
        }

        public long LoanRequestId { get; set; }
        public int EmployeeId { get; set; }
        public int LoanTypeCode { get; set; }
        public DateTime RequestDate { get; set; }
        public string RequestDateHijri { get; set; }
        public int NumberOfInstallments { get; set; }
        public double LoanAmount { get; set; }
        public string RequestReason { get; set; }
        public int? GuarantorCode { get; set; }
        public int? Period { get; set; }
        public int? PYear { get; set; }
        public int TrackCode { get; set; }
        public int MainType { get; set; }
        /// <summary>
        /// DepartmentApproval and HRApproval are plain bytes, so they start at 0 and any approval
        /// state must fit in 0 to 255.
        /// </summary>
        public byte DepartmentApproval { get; set; }
        public byte HRApproval { get; set; }
        public string HRApprovalComment { get; set; }
        public bool Closed { get; set; }
        public long? CancelRequestNumber { get; set; }
        public int RecordAddBy { get; set; }
        public DateTime RecordAddDate { get; set; }
        public string AddDateHijri { get; set; }
        public int? RecordLastChangeBy { get; set; }

        public virtual Employee EmployeeCodeNavigation { get; set; }
        public virtual SecurityUser CreatedByNavigation { get; set; }
        public virtual WfRequestStatus WfRequestStatus { get; set; }
        public virtual ICollection<LoanRequestSignature> LoanRequestSignatures { get; set; }
        public virtual ICollection<LoanRequestSplitDetail> LoanRequestSplitDetails { get; set; }
    }
}
