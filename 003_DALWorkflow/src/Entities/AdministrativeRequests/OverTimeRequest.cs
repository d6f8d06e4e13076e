/*
 * Overtime request for one employee, keyed by a long OverTimeRequestId rather than by a master
 * request. It stores the requested date range and times, minutes and hours before and after Factor
 * is applied, cost data, approval bytes for the department, HR and final stages, and the PYear and
 * Period it falls in. TrackCode selects a WfTrack, and an optional FinalApprovalTrackCode names a
 * second track. Approvals are recorded as OverTimeRequestSignature rows in
 * WfOverTimeRequestSignatures.
 */
using System;
using System.Collections.Generic;
using DAL.Workflow.Entities.BasicData;

namespace DAL.Workflow.Entities.AdministrativeRequests
{
    public partial class OverTimeRequest
    {
        public OverTimeRequest()
        {
            // A new request starts with an empty signature set, so callers can add signatures
            // without a null check; the public setter can still replace it.
            WfOverTimeRequestSignatures = new HashSet<OverTimeRequestSignature>();
        }

        public long OverTimeRequestId { get; set; }
        public int EmployeeId { get; set; }
        public string SectionCode { get; set; }
        public DateTime RequestDate { get; set; }
        public string RequestDateHijri { get; set; }
        public DateTime? RequestDateTo { get; set; }
        public string RequestDateToHijri { get; set; }
        public TimeSpan? TimeFrom { get; set; }
        public TimeSpan? TimeTo { get; set; }
        public bool IsNextDay { get; set; }
        /// <summary>
        /// MinutesCount is required while HoursCount is nullable; no code here derives one from the
        /// other, so whoever writes the row must set both.
        /// </summary>
        public double MinutesCount { get; set; }
        public double? HoursCount { get; set; }
        public double Factor { get; set; }
        /// <summary>
        /// The AfterFactor values are stored as given; this class does not compute them from Factor
        /// and the counts.
        /// </summary>
        public double? MinutesCountAfterFactor { get; set; }
        public double? HoursCountAfterFactor { get; set; }
        public double? Cost { get; set; }
        public string CostCenter { get; set; }
        public int? OvertimeTypeCode { get; set; }
        public int? OvertimeEffectCode { get; set; }
        public byte DependOn { get; set; }
        public string RequestReason { get; set; }
        public int TrackCode { get; set; }
        public int? FinalApprovalTrackCode { get; set; }
        public byte DepartmentApproval { get; set; }
        public byte? HRApproval { get; set; }
        public byte FinalApproval { get; set; }
        public string HRApprovalComment { get; set; }
        /// <summary>
        /// CancelRequestNumber is a nullable long, the same type as OverTimeRequestId.
        /// </summary>
        public long? CancelRequestNumber { get; set; }
        public bool? Closed { get; set; }
        public short PYear { get; set; }
        public byte Period { get; set; }
        public byte MainType { get; set; }
        public int RecordAddBy { get; set; }
        public DateTime RecordAddDate { get; set; }
        public string AddDateHijri { get; set; }
        public int? RecordLastChangeBy { get; set; }
        public string FileName { get; set; }

        public virtual Employee EmployeeCodeNavigation { get; set; }
        public virtual SecurityUser CreatedByNavigation { get; set; }
        public virtual SecurityUser ModifiedByNavigation { get; set; }
        public virtual WfRequestStatus WfRequestStatus { get; set; }
        public virtual OvertimeType OvertimeTypeCodeNavigation { get; set; }
        public virtual WfTrack TrackCodeNavigation { get; set; }
        public virtual ICollection<OverTimeRequestSignature> WfOverTimeRequestSignatures { get; set; }
    }
}
