/*
 * Compensation request tied to a day of rest for one employee, keyed by a long id. It stores the
 * request date, a compensation allowance type plus a byte AllowanceType, a factor and an optional
 * balance factor each with a type byte, cost center and reason, department, HR and final approval
 * bytes, PYear and Period, and add and change audit. Approvals are collected in
 * CompensationRequestForADayOfRestSignatures under the WfTrack chosen by TrackCode, with an
 * optional FinalApprovalTrackCode.
 */
using System;
using System.Collections.Generic;
using DAL.Workflow.Entities.BasicData;

namespace DAL.Workflow.Entities.AttendanceRequests
{
    public partial class CompensationRequestForADayOfRest
    {
        public CompensationRequestForADayOfRest()
        {
            // A new request starts with an empty signature set, so signatures can be added without
            // a null check.
            CompensationRequestForADayOfRestSignatures = new HashSet<CompensationRequestForADayOfRestSignature>();
        }

        public long CompensationRequestForADayOfRestId { get; set; }
        public int EmployeeCode { get; set; }
        public int TrackCode { get; set; }
        public int? FinalApprovalTrackCode { get; set; }
        public DateTime RequestDate { get; set; }
        public string RequestDateHijri { get; set; }
        public int CompensationAllowanceTypeCode { get; set; }
        public byte AllowanceType { get; set; }
        /// <summary>
        /// Factor is nullable but FactorTypeCode is required, while BalanceFactor and
        /// BalanceFactorTypeCode are both nullable; nothing here ties a type code to its factor.
        /// </summary>
        public double? Factor { get; set; }
        public byte FactorTypeCode { get; set; }
        public double? BalanceFactor { get; set; }
        public byte? BalanceFactorTypeCode { get; set; }
        public string CostCenter { get; set; }
        public string RequestReason { get; set; }
        public byte RequesStatus { get; set; }
        public byte Period { get; set; }
        public short PYear { get; set; }
        public byte MainType { get; set; }
        public byte DepartmentApproval { get; set; }
        /// <summary>
        /// HRApproval is a required byte here, unlike the nullable HRApproval of the overtime and
        /// penalty requests.
        /// </summary>
        public byte HRApproval { get; set; }
        public string HRApprovalComment { get; set; }
        public byte FinalApproval { get; set; }
        public DateTime? FinalApprovalDate { get; set; }
        public bool? Closed { get; set; }
        public long? CancelRequestNumber { get; set; }
        public int RecordAddBy { get; set; }
        public DateTime RecordAddDate { get; set; }
        public string AddDateHijri { get; set; }
        public int? RecordLastChangeBy { get; set; }

        public virtual Employee EmployeeCodeNavigation { get; set; }
        public virtual SecurityUser CreatedByNavigation { get; set; }
        public virtual WfRequestStatus WfRequestStatus { get; set; }
        public virtual WfTrack TrackCodeNavigation { get; set; }
        public virtual CompensationAllowanceType CompensationAllowanceTypeCodeNavigation { get; set; }
        public virtual ICollection<CompensationRequestForADayOfRestSignature> CompensationRequestForADayOfRestSignatures { get; set; }
    }
}
