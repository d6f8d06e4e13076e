/*
 * Holds a bonus request prepared for display: employee and organisation names, the track, the
 * bonus type name, month, year and amount, request and creation dates with Hijri strings, notes,
 * approval and pending-user names, the cancel state and an attachment.
 */
using System;

namespace Models.Workflow.FinancialRequests.Dto
{
    public class BonusRequestDetailsDto
    {
        /// <summary>
        /// This code is nullable, so a details object can exist with no master request code.
        /// </summary>
        public int? MasterRequestCode { get; set; }
        public int? EmployeeCode { get; set; }
        public string EmployeeName { get; set; }
        public string PositionName { get; set; }
        public string SectionName { get; set; }
        public string DepartmentName { get; set; }
        public int TrackCode { get; set; }
        public string BonusTypeName { get; set; }
        /// <summary>
        /// Month and year are plain ints, kept apart from RequestDate.
        /// </summary>
        public int BonusMonth { get; set; }
        public int BonusYear { get; set; }
        public double? BonusAmount { get; set; }
        public DateTime? RequestDate { get; set; }
        public string RequestDateHijri { get; set; }
        public string Notes { get; set; }
        public byte MainType { get; set; }
        public byte DepartmentApproval { get; set; }
        public string DepartmentApprovalName { get; set; }
        public string UserPendingName { get; set; }
        public bool Canceled { get; set; }
        public bool HaveAnyApproval { get; set; }
        public int CreatedBy { get; set; }
        public string CreatedByUser { get; set; }
        public DateTime CreationDate { get; set; }
        public string CreationDateHijri { get; set; }
        public string FileName { get; set; }
        public string Filebase64 { get; set; }
    }
}
