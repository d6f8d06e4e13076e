/*
 * Carries a time permission request into and out of the workflow: the employee, track, permission
 * type code, the ComeLateOrOutEarly byte, the date, start and end times with a minute total, the
 * reason, the period, the approval stages, closing state and an attachment.
 */
using System;

namespace Models.Workflow.AttendanceRequests.Dto
{
    public class PermissionRequestDto
    {
        public long? PermissionRequestId { get; set; }
        public int EmployeeId { get; set; }
        public int TrackCode { get; set; }
        public int TimePermissionCode { get; set; }
        public byte ComeLateOrOutEarly { get; set; }
        public int? MissionPlaceCode { get; set; }
        public DateTime PermissionsDate { get; set; }
        public string PermissionsDateHijri { get; set; }
        public TimeSpan TimeFrom { get; set; }
        public TimeSpan TimeTo { get; set; }
        /// <summary>
        /// TotalMinutes is a stored value and is not computed from TimeFrom and TimeTo here.
        /// </summary>
        public int TotalMinutes { get; set; }
        public string Reason { get; set; }
        public short PYear { get; set; }
        public byte Period { get; set; }
        public byte MainType { get; set; }
        public byte DepartmentApproval { get; set; }
        public byte HRApproval { get; set; }
        public bool? Closed { get; set; }
        public long? CancelRequestNumber { get; set; }
        public int AddBy { get; set; }
        public DateTime AddDate { get; set; }
        public string AddDateHijri { get; set; }
        public int? LastChangeBy { get; set; }
        public string AttachementFilePath { get; set; }
        public string FileBase64 { get; set; }
        public bool IsFromMobile { get; set; }
        public bool TrackCanceledExist { get; set; }
        public bool HaveAnyApproval { get; set; }
        public bool IsEdit { get; set; }
        /// <summary>
        /// This adds TimeFrom to today's date and shows it as 12-hour time with the culture's AM/PM
        /// mark, so 08:15 gives 08:15 AM.
        /// </summary>
        public string TimeFromFormatted => DateTime.Today.Add(TimeFrom).ToString("hh:mm tt");
        /// <summary>
        /// The same format is used for TimeTo, so 16:45 gives 04:45 PM.
        /// </summary>
        public string TimeToFormatted => DateTime.Today.Add(TimeTo).ToString("hh:mm tt");
    }
}
