/*
 * Holds a time permission request prepared for display: employee and organisation names, the
 * permission type and kind as text, its date, start and end times, the total minutes, the reason,
 * and approval, closing and attachment details.
 */
using System;

namespace Models.Workflow.AttendanceRequests.Dto
{
    public class PermissionRequestDetailsDto
    {
        public int EmployeeId { get; set; }
        public string EmployeeName { get; set; }
        public string PositionName { get; set; }
        public string SectionName { get; set; }
        public string DepartmentName { get; set; }
        public string PermissionType { get; set; }
        public string PermissionKind { get; set; }
        public DateTime PermissionsDate { get; set; }
        public string PermissionsDateHijri { get; set; }
        /// <summary>
        /// The times are strings here, unlike the TimeSpan pair of PermissionRequestDto, so any
        /// formatting is done before this object is filled.
        /// </summary>
        public string TimeFrom { get; set; }
        public string TimeTo { get; set; }
        public int TotalMinutes { get; set; }
        public string Reason { get; set; }
        public int AddBy { get; set; }
        public string AddByName { get; set; }
        public DateTime AddDate { get; set; }
        public string DepartmentApprovalName { get; set; }
        public bool HaveAnyApproval { get; set; }
        public bool Closed { get; set; }
        public byte MainType { get; set; }
        public string Filebase64 { get; set; }
        public string AttachementFilePath { get; set; }
    }
}
