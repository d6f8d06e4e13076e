/*
 * Represents one change-day-off request by an employee. It holds the track, the request date with
 * a Hijri copy, approval and closing values, and audit fields, plus references to the employee,
 * the status, the track and its signature rows.
 */
using System;
using System.Collections.Generic;

namespace DAL.Workflow.Entities.AttendanceRequests
{
    public partial class Wf_ChangeDayoffRequest
    {
        /// <summary>
        /// Creates an empty signature set, so rows can be added to a new request straight away.
        /// </summary>
        public Wf_ChangeDayoffRequest()
        {
            ChangeDayoffRequestSignatureCodeNavigation = new HashSet<WF_ChangeDayoffRequestSignature>();
        }

        public long ChangeDayoffRequestId { get; set; }
        public int EmployeeId { get; set; }
        public int TrackCode { get; set; }
        public DateTime RequestDate { get; set; }
        public string RequestDateHijri { get; set; }
        public byte MainType { get; set; }
        public byte DepartmentApproval { get; set; }
        /// <summary>
        /// Closed is nullable, so it has three states: true, false or unset.
        /// </summary>
        public bool? Closed { get; set; }
        public long? CancelRequestNumber { get; set; }
        public int RecordAddBy { get; set; }
        public DateTime RecordAddDate { get; set; }
        public string AddDateHijri { get; set; }
        public int? RecordLastChangeBy { get; set; }

        public virtual Employee Employees { get; set; }
        public virtual WfRequestStatus WF_RequestStatus { get; set; }
        public virtual WfTrack TrackCodeNavigation { get; set; }
        public virtual ICollection<WF_ChangeDayoffRequestSignature> ChangeDayoffRequestSignatureCodeNavigation { get; set; }
    }
}
