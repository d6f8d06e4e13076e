/*
 * A change-dayoff request with its employee, track, dates, status flags and its list of
 * signatures.
 */
using System;
using System.Collections.Generic;

namespace Models.Workflow.AdministrativeRequests.Dto
{
    public class ChangeDayoffRequestDto
    {
        /// <summary>
        /// The id is nullable, so an instance can exist before it has an id.
        /// </summary>
        public long? ChangeDayoffRequestId { get; set; }
        public int EmployeeId { get; set; }
        public EmployeeDto Employees { get; set; }
        public int TrackCode { get; set; }
        public DateTime RequestDate { get; set; }
        public string RequestDateHijri { get; set; }
        public byte MainType { get; set; }
        public byte DepartmentApproval { get; set; }
        /// <summary>
        /// Closed is a nullable bool, so it has three states: true, false and unset.
        /// </summary>
        public bool? Closed { get; set; }
        public long? CancelRequestNumber { get; set; }
        public int RecordAddBy { get; set; }
        public DateTime RecordAddDate { get; set; }
        public string AddDateHijri { get; set; }
        public int? RecordLastChangeBy { get; set; }
        public bool IsFromMobile { get; set; }
        public bool IsEdit { get; set; }
        public bool HaveAnyApproval { get; set; }
        public bool TrackCanceledExist { get; set; }
        public string UserPendingName { get; set; }
        /// <summary>
        /// Each signature in this list holds its own WF_ChangeDayoffRequest reference, so an object
        /// graph with both sides filled contains a cycle.
        /// </summary>
        public ICollection<ChangeDayoffRequestSignatureWithNavigationDto> ChangeDayoffRequestSignatureCodeNavigation { get; set; }
    }
}
