/*
 * Carries one loan request: the employee and their organisation names, the loan type, the amount
 * and installment count, the approval state, audit fields and a list of split details.
 * LoanRequestId is a nullable long, so code that reads it must handle a missing value.
 */
using System;
using System.Collections.Generic;

namespace Models.Workflow.FinancialRequests.Dto
{
    public class LoanRequestDto
    {
        public long? LoanRequestId { get; set; }
        public int EmployeeId { get; set; }
        public string EmployeeName { get; set; }
        public string PositionName { get; set; }
        public string SectionName { get; set; }
        public string DepartmentName { get; set; }
        public int TrackCode { get; set; }
        public int LoanTypeCode { get; set; }
        public string LoanTypeName { get; set; }
        /// <summary>
        /// RequestDate is held twice, as a DateTime and as the RequestDateHijri text. Nothing here
        /// keeps the two in step.
        /// </summary>
        public DateTime RequestDate { get; set; }
        public string RequestDateHijri { get; set; }
        public double LoanAmount { get; set; }
        public int NumberOfInstallments { get; set; }
        public int? GuarantorCode { get; set; }
        public int? Period { get; set; }
        public int? PYear { get; set; }
        public string RequestReason { get; set; }
        public int MainType { get; set; }
        public int DepartmentApproval { get; set; }
        public string DepartmentApprovalName { get; set; }
        /// <summary>
        /// HRApproval is a byte, while DepartmentApproval is an int with a DepartmentApprovalName,
        /// so the two approvals use different types.
        /// </summary>
        public byte HRApproval { get; set; }
        public string HRApprovalComment { get; set; }
        public bool Closed { get; set; }
        public long? CancelRequestNumber { get; set; }
        public int RecordAddBy { get; set; }
        public string AddByName { get; set; }
        /// <summary>
        /// RecordAddDate and AddDateHijri repeat the same two-form pattern as RequestDate.
        /// </summary>
        public DateTime RecordAddDate { get; set; }
        public string AddDateHijri { get; set; }
        public int? RecordLastChangeBy { get; set; }
        public bool IsFromMobile { get; set; }
        public bool IsEdit { get; set; }
        public bool HaveAnyApproval { get; set; }
        public bool TrackCanceledExist { get; set; }
        /// <summary>
        /// Each split item carries its own LoanRequestId and a Period and PYear pair. The list has
        /// no initializer and stays null until set.
        /// </summary>
        public List<LoanRequestSplitDetailDto> LoanRequestSplitDetails { get; set; }
    }
}
