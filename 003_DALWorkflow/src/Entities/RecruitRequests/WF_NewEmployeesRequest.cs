/*
 * A request for new staff in one position: general type, required, replacement and additional
 * counts with a reason, proposed salary, expected start and the request date in Gregorian and
 * Hijri form. It also holds track and approval state, cancel and close flags, a file name, a
 * mobile-origin flag and audit fields. References cover the position, track, creator and both
 * approval statuses, and two child sets hold signatures and staff replacements.
 */
using System;
using System.Collections.Generic;

namespace DAL.Workflow.Entities.RecruitRequests
{
    public partial class WF_NewEmployeesRequest
    {
        /// <summary>
        /// Starts the signature and replacement sets empty, so children can be added to a new
        /// request without null checks.
        /// </summary>
        public WF_NewEmployeesRequest()
        {
            NewEmployeesRequestSignatureNavigationNavigation = new HashSet<WF_NewEmployeesRequestSignature>();
            StaffReplacementNavigation = new HashSet<WF_StaffReplacement>();
        }

        public long NewEmployeesRequestCode { get; set; }
        public string PositionCode { get; set; }
        public byte? GeneralTypeCode { get; set; }
        /// <summary>
        /// The three counts are independent nullable ints. Nothing here checks that RequiredNumber
        /// equals ReplacementCount plus AdditionalStaffCount, so 5 required with 2 replacements and
        /// 2 additional is stored as given.
        /// </summary>
        public int? RequiredNumber { get; set; }
        public int? ReplacementCount { get; set; }
        public int? AdditionalStaffCount { get; set; }
        public string ReasonForAdditionalStaff { get; set; }
        public double? ProposedSalary { get; set; }
        public DateTime? ExpectedCommencementDate { get; set; }
        public DateTime RequestDate { get; set; }
        public string RequestDateHijri { get; set; }
        public int TrackCode { get; set; }
        public int MainType { get; set; }
        public byte DepartmentApproval { get; set; }
        public byte? HRApproval { get; set; }
        /// <summary>
        /// Canceled is nullable, while Closed is a plain bool that defaults to false.
        /// </summary>
        public bool? Canceled { get; set; }
        public bool Closed { get; set; }
        public long? CancelRequestNumber { get; set; }
        public string FileName { get; set; }
        public bool? IsFromMobile { get; set; }
        public int CreatedBy { get; set; }
        public DateTime CreationDate { get; set; }
        public string CreationDateHijri { get; set; }
        public int? ModifiedBy { get; set; }
        public DateTime? ModificationDate { get; set; }
        public string ModificationDateHijri { get; set; }

        public virtual Position PositionCodeNavigation { get; set; }
        public virtual WfTrack TrackCodeNavigation { get; set; }
        public virtual SecurityUser CreatorUserCodeNavigation { get; set; }
        public virtual WfRequestStatus DepartmentApprovalStatusCodeNavigation { get; set; }
        public virtual WfRequestStatus HRApprovalStatusCodeNavigation { get; set; }
        public virtual ICollection<WF_NewEmployeesRequestSignature> NewEmployeesRequestSignatureNavigationNavigation { get; set; }
        public virtual ICollection<WF_StaffReplacement> StaffReplacementNavigation { get; set; }
    }
}
