/*
 * Holds one employee time-permission request. It carries the permission date as a DateTime and as
 * a Hijri string, the from and to times, the total minutes, the reason, year and period fields,
 * and byte approval states for department and HR. It also has audit fields for who added or
 * changed it and when. Navigation properties reach the employee, the creating and modifying
 * security users, the workflow status and track, the permission type and kind, the mission place,
 * another PermissionRequest and the request's signatures.
 */
using System;
using System.Collections.Generic;
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.AttendanceRequests;
using DAL.Workflow.Entities.BasicData;

namespace DAL.Workflow.Models
{
    public partial class PermissionRequest
    {
        public PermissionRequest()
        {
            // Starts the signature collection empty, so signatures can be added to a new request
            // and enumerating it never meets null.
            PermissionRequestSignatures = new HashSet<PermissionRequestSignature>();
        }

        public long PermissionRequestId { get; set; }
        public int EmployeeId { get; set; }
        public int TrackCode { get; set; }
        public int TimePermissionCode { get; set; }
        public byte ComeLateOrOutEarly { get; set; }
        public int? MissionPlaceCode { get; set; }
        public DateTime PermissionsDate { get; set; }
        public string PermissionsDateHijri { get; set; }
        public TimeSpan TimeFrom { get; set; }
        public TimeSpan TimeTo { get; set; }
        public int TotalMinutes { get; set; }
        public string Reason { get; set; }
        public short PYear { get; set; }
        public byte Period { get; set; }
        public byte MainType { get; set; }
        public byte DepartmentApproval { get; set; }
        public byte HRApproval { get; set; }
        /// <summary>
        /// Nullable, so it has three states: true, false, or not set.
        /// </summary>
        public bool? Closed { get; set; }
        public long? CancelRequestNumber { get; set; }
        public int AddBy { get; set; }
        public DateTime AddDate { get; set; }
        public string AddDateHijri { get; set; }
        public int? LastChangeBy { get; set; }
        public string AttachementFilePath { get; set; }

        public virtual Employee EmployeeCodeNavigation { get; set; }
        public virtual SecurityUser CreatedByNavigation { get; set; }
        public virtual SecurityUser ModifiedByNavigation { get; set; }
        public virtual WfRequestStatus WfRequestStatus { get; set; }
        public virtual WfTrack TrackCodeNavigation { get; set; }
        public virtual TimePermissionsType TimePermissionTypeCodeNavigation { get; set; }
        public virtual TimePermissionsKind TimePermissionsKindNavigation { get; set; }
        public virtual MissionPlace MissionPlaceCodeNavigation { get; set; }
        public virtual PermissionRequest PermissionRequestCodeNavigation { get; set; }
        public virtual ICollection<PermissionRequestSignature> PermissionRequestSignatures { get; set; }
    }
}
