/*
 * Carries a request for compensation for a day of rest through the workflow: the employee and
 * organisation names, the track, the compensation and allowance types with their factors, the cost
 * center, the period, the approval stages and closing state, and who added or last changed it. The
 * trailing flags describe the request's state for the caller, such as whether it is being edited
 * or already has an approval.
 */
using System;

namespace Models.Workflow.AttendanceRequests.Dto
{
    public class CompensationRequestForADayOfRestDto
    {
        /// <summary>
        /// This is nullable, so the type can stand for a request that holds no id yet.
        /// </summary>
        public long? CompensationRequestForADayOfRestId { get; set; }
        public int EmployeeCode { get; set; }
        public string EmployeeName { get; set; }
        public string PositionName { get; set; }
        public string SectionName { get; set; }
        public string DepartmentName { get; set; }
        public int TrackCode { get; set; }
        public int? FinalApprovalTrackCode { get; set; }
        public DateTime RequestDate { get; set; }
        public string RequestDateHijri { get; set; }
        public int CompensationAllowanceTypeCode { get; set; }
        public string CompensationAllowanceTypeName { get; set; }
        public byte AllowanceType { get; set; }
        public string AllowanceTypeName { get; set; }
        /// <summary>
        /// Factor and BalanceFactor are nullable while FactorTypeCode is not, so a type code can be
        /// set with no factor value.
        /// </summary>
        public double? Factor { get; set; }
        public byte FactorTypeCode { get; set; }
        public string FactorTypeName { get; set; }
        public double? BalanceFactor { get; set; }
        public byte? BalanceFactorTypeCode { get; set; }
        public string BalanceFactorTypeName { get; set; }
        public string CostCenter { get; set; }
        public string CostCenterName { get; set; }
        public string RequestReason { get; set; }
        public byte RequesStatus { get; set; }
        public byte Period { get; set; }
        public short PYear { get; set; }
        public byte MainType { get; set; }
        public byte DepartmentApproval { get; set; }
        public string DepartmentApprovalName { get; set; }
        public byte HRApproval { get; set; }
        public string HRApprovalComment { get; set; }
        public byte FinalApproval { get; set; }
        public DateTime? FinalApprovalDate { get; set; }
        /// <summary>
        /// As a nullable bool, Closed has three states: true, false and unset.
        /// </summary>
        public bool? Closed { get; set; }
        public long? CancelRequestNumber { get; set; }
        public int RecordAddBy { get; set; }
        public string AddByName { get; set; }
        public DateTime RecordAddDate { get; set; }
        public string AddDateHijri { get; set; }
        public int? RecordLastChangeBy { get; set; }
        public bool IsFromMobile { get; set; }
        public bool IsEdit { get; set; }
        public bool HaveAnyApproval { get; set; }
        public bool TrackCanceledExist { get; set; }
    }
}
