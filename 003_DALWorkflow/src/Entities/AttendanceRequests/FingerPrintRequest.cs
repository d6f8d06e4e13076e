/*
 * Represents one fingerprint request by an employee. It holds the track, an optional fingerprint
 * type, the direction, the request date with a Hijri copy and time, notes and a file name,
 * approval and closing values, and audit fields. Virtual references lead to the employee, the
 * creating user, the status, the track and the type. Signature rows are kept in a collection.
 */
using System;
using System.Collections.Generic;
using DAL.Workflow.Entities.BasicData;

namespace DAL.Workflow.Entities.AttendanceRequests
{
    public partial class FingerPrintRequest
    {
        /// <summary>
        /// Starts the signature collection as an empty set, so a new request can take signature
        /// rows without a null check.
        /// </summary>
        public FingerPrintRequest()
        {
            FingerPrintRequestSignature = new HashSet<FingerPrintRequestSignature>();
        }

        public long FingerPrintRequestId { get; set; }
        public int EmployeeId { get; set; }
        public int TrackCode { get; set; }
        public int? FingerPrintTypeCode { get; set; }
        public byte Direction { get; set; }
        public DateTime RequestDate { get; set; }
        public string RequestDateHijri { get; set; }
        /// <summary>
        /// RequestTime is a TimeSpan, unlike the string time kept on each signature row.
        /// </summary>
        public TimeSpan RequestTime { get; set; }
        public string Notes { get; set; }
        public string FileName { get; set; }
        public byte MainType { get; set; }
        public byte DepartmentApproval { get; set; }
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
        public virtual FingerPrintType FingerPrintTypeCodeNavigation { get; set; }
        public virtual ICollection<FingerPrintRequestSignature> FingerPrintRequestSignature { get; set; }
    }
}
