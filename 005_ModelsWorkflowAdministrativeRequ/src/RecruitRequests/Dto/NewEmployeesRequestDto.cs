/*
 * Carries one request for new employees: the position, general type, head counts, proposed salary
 * and expected start, and the track. It also holds the approval and cancellation state, an
 * attached file as a name and base64 text, audit fields, the current signature, and lists of
 * signatures and staff replacements.
 */
using System;
using System.Collections.Generic;

namespace Models.Workflow.RecruitRequests.Dto
{
    public class NewEmployeesRequestDto
    {
        public long? NewEmployeesRequestCode { get; set; }
        public string PositionCode { get; set; }
        public string PositionName { get; set; }
        public byte? GeneralTypeCode { get; set; }
        /// <summary>
        /// RequiredNumber, ReplacementCount and AdditionalStaffCount are separate nullable ints,
        /// and nothing here checks that the last two add up to the first.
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
        public string TrackName { get; set; }
        public int MainType { get; set; }
        public int DepartmentApproval { get; set; }
        public string DepartmentApprovalName { get; set; }
        public int? HRApproval { get; set; }
        public string HRApprovalName { get; set; }
        public bool Closed { get; set; }
        public bool? Canceled { get; set; }
        public long? CancelRequestNumber { get; set; }
        /// <summary>
        /// FileName and FileBase64 carry the attachment inline as text, so the file's whole content
        /// travels with the object.
        /// </summary>
        public string FileName { get; set; }
        public string FileBase64 { get; set; }
        public bool IsFromMobile { get; set; }
        public int CreatedBy { get; set; }
        public string CreatorName { get; set; }
        public DateTime CreationDate { get; set; }
        public string CreationDateHijri { get; set; }
        public int? ModifiedBy { get; set; }
        public DateTime? ModificationDate { get; set; }
        public string ModificationDateHijri { get; set; }
        /// <summary>
        /// These three members describe one signature alongside the full signature list below.
        /// SignatureApprove is a plain byte and reads as zero when unset.
        /// </summary>
        public long? NewEmployeesRequestSignatureCode { get; set; }
        public byte SignatureApprove { get; set; }
        public string SignatureComment { get; set; }
        public string PendingUserName { get; set; }
        public bool IsEdit { get; set; }
        public bool HaveAnyApproval { get; set; }
        public bool TrackCanceledExist { get; set; }
        public List<NewEmployeesRequestSignatureDto> NewEmployeesRequestSignatureNavigationNavigation { get; set; }
        public List<StaffReplacementDto> StaffReplacementNavigation { get; set; }
        public SecurityUserDto CreatorUserCodeNavigation { get; set; }
    }
}
