/*
 * Carries a fingerprint request through the workflow: the employee, the fingerprint type and
 * direction, the date and time, notes, an attached file, approval and closing state, and
 * navigation objects for the employee, creator, type, status and signatures.
 */
using System;
using System.Collections.Generic;
using Models.Workflow.BasicData.Dto;

namespace Models.Workflow.AttendanceRequests.Dto
{
    public class FingerPrintRequestDto
    {
        public long? FingerPrintRequestId { get; set; }
        public int EmployeeId { get; set; }
        public string EmployeeName { get; set; }
        public string PositionName { get; set; }
        public string SectionName { get; set; }
        public string DepartmentName { get; set; }
        public int TrackCode { get; set; }
        public int? FingerPrintTypeCode { get; set; }
        public string FingerPrintTypeName { get; set; }
        public byte Direction { get; set; }
        public DateTime RequestDate { get; set; }
        public string RequestDateHijri { get; set; }
        public TimeSpan RequestTime { get; set; }
        public string Notes { get; set; }
        public string FileName { get; set; }
        /// <summary>
        /// The file travels as a base64 string next to its name, and nothing in this type checks or
        /// decodes it.
        /// </summary>
        public string Filebase64 { get; set; }
        public byte MainType { get; set; }
        public byte DepartmentApproval { get; set; }
        public string DepartmentApprovalName { get; set; }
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
        public EmployeeDto EmployeeCodeNavigation { get; set; }
        public SecurityUserDto CreatedByNavigation { get; set; }
        public FingerPrintTypeDto FingerPrintTypeCodeNavigation { get; set; }
        public WfRequestStatusDto WfRequestStatus { get; set; }
        public ICollection<FingerPrintRequestSignatureDto> FingerPrintRequestSignatures { get; set; }
        /// <summary>
        /// This is built on each read from today's date plus RequestTime, shown as 12-hour hours
        /// and minutes with the current culture's AM/PM mark. For example, 14:30 gives 02:30 PM,
        /// and a span of 25:00 rolls into the next day and gives 01:00 AM.
        /// </summary>
        public string RequestTimeFormatted => DateTime.Today.Add(RequestTime).ToString("hh:mm tt");
    }
}
