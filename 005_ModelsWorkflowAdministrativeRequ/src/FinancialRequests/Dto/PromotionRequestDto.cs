/*
 * Carries one promotion request: the employee, track, reason and effect date, then the target
 * placement set against the current one through Old- and Current-prefixed pairs. It also holds the
 * salary range, the approval state, audit fields and two child lists, one of conditions and one of
 * band details.
 */
using System;
using System.Collections.Generic;

namespace Models.Workflow.FinancialRequests.Dto
{
    public class PromotionRequestDto
    {
        /// <summary>
        /// PromotionRequestCode is nullable, so code that reads it must handle a missing value.
        /// </summary>
        public int? PromotionRequestCode { get; set; }
        public int EmployeeCode { get; set; }
        public string EmployeeName { get; set; }
        public int TrackCode { get; set; }
        public bool TrackIsOrdered { get; set; }
        public bool IsOverloadBudgetTrack { get; set; }
        public int? PromotionReasonCode { get; set; }
        public string PromotionReasonName { get; set; }
        /// <summary>
        /// EffectDate is held both as a DateTime and as the EffectDateHijri text. Nothing here
        /// keeps the two in step.
        /// </summary>
        public DateTime EffectDate { get; set; }
        public string EffectDateHijri { get; set; }
        public string Comment { get; set; }
        public string CostCenter { get; set; }
        /// <summary>
        /// The new LocationCode and LevelCode are nullable bytes, while OldLocationCode and
        /// OldLevelCode are plain bytes, so an old value always reads as a number and is zero if
        /// never set.
        /// </summary>
        public byte? LocationCode { get; set; }
        public string LocationName { get; set; }
        public byte OldLocationCode { get; set; }
        public string OldLocationName { get; set; }
        public byte? LevelCode { get; set; }
        public string LevelName { get; set; }
        public byte OldLevelCode { get; set; }
        public string OldLevelName { get; set; }
        /// <summary>
        /// Division, department, section and position codes are strings, and each is paired with an
        /// Old or Current counterpart.
        /// </summary>
        public string DivisionCode { get; set; }
        public string OldDivisionCode { get; set; }
        public string DepartmentCode { get; set; }
        public string OldDepartmentCode { get; set; }
        public string SectionCode { get; set; }
        public string SectionName { get; set; }
        public string OldSectionCode { get; set; }
        public string OldSectionName { get; set; }
        public string PositionCode { get; set; }
        public string PositionName { get; set; }
        public string CurrentPositionCode { get; set; }
        public string CurrentPositionName { get; set; }
        /// <summary>
        /// MaximumSalary and MinimumSalary are both nullable, and nothing here checks that the
        /// minimum is not above the maximum.
        /// </summary>
        public double? MaximumSalary { get; set; }
        public double? MinimumSalary { get; set; }
        public int MainType { get; set; }
        public int DepartmentApproval { get; set; }
        public string DepartmentApprovalName { get; set; }
        /// <summary>
        /// HRApproval is a nullable int with its own name, date, Hijri date and comment, whereas
        /// DepartmentApproval is a plain int with only a name.
        /// </summary>
        public int? HRApproval { get; set; }
        public string HRApprovalName { get; set; }
        public DateTime? HRApprovalDate { get; set; }
        public string HRApprovalDateHijri { get; set; }
        public string HRApprovalComment { get; set; }
        public bool Closed { get; set; }
        public int? CancelRequestNumber { get; set; }
        public int CreatedBy { get; set; }
        public string CreatorName { get; set; }
        public DateTime CreationDate { get; set; }
        public string CreationDateHijri { get; set; }
        public int? ModifiedBy { get; set; }
        public DateTime? ModificationDate { get; set; }
        public string ModificationDateHijri { get; set; }
        public bool IsFromMobile { get; set; }
        public bool IsEdit { get; set; }
        public bool HaveAnyApproval { get; set; }
        public bool TrackCanceledExist { get; set; }
        /// <summary>
        /// Both child lists are auto-properties with no initializer, so they stay null until
        /// filled.
        /// </summary>
        public List<PromotionRequestConditionDto> PromotionRequestConditionNangation { get; set; }
        public List<PromotionRequestDetailDto> PromotionRequestDetailNavigation { get; set; }
    }
}
