/*
 * A promotion request for EmployeeCode that keeps old and new location, level, section, position,
 * department and division side by side. It also holds track and approval state, the effect date in
 * Gregorian and Hijri form, the reason, a comment and audit fields. References cover the employee,
 * track, creator, both approval statuses, reason, location, level, section and position, and three
 * child sets hold signatures, amount detail rows and conditions.
 */
using DAL.Workflow.Entities.BasicData;
using System;
using System.Collections.Generic;

namespace DAL.Workflow.Entities.FinancialRequests
{
    public partial class PromotionRequest
    {
        /// <summary>
        /// Starts all three child sets empty, so signatures, details and conditions can be added to
        /// a new request without null checks.
        /// </summary>
        public PromotionRequest()
        {
            PromotionRequestSignatureNavigation = new HashSet<PromotionRequestSignature>();
            PromotionRequestDetailNavigation = new HashSet<PromotionRequestDetail>();
            PromotionRequestConditionNangation = new HashSet<PromotionRequestCondition>();
        }

        public int PromotionRequestCode { get; set; }
        public int EmployeeCode { get; set; }
        public int TrackCode { get; set; }
        public int MainType { get; set; }
        public byte DepartmentApproval { get; set; }
        public byte? HRApproval { get; set; }
        public DateTime? HRApprovalDate { get; set; }
        public string HRApprovalDateHijri { get; set; }
        public string HRApprovalComment { get; set; }
        public bool Closed { get; set; }
        public int? CancelRequestNumber { get; set; }
        public DateTime EffectDate { get; set; }
        public string EffectDateHijri { get; set; }
        public int? PromotionReasonCode { get; set; }
        public string Comment { get; set; }
        public string CostCenter { get; set; }
        public byte? LocationCode { get; set; }
        /// <summary>
        /// New values may be null where old ones may not: LocationCode and LevelCode can be null,
        /// while OldLocationCode and OldLevelCode always hold a byte and default to 0 when unset.
        /// </summary>
        public byte OldLocationCode { get; set; }
        public byte? LevelCode { get; set; }
        public byte OldLevelCode { get; set; }
        public string SectionCode { get; set; }
        public string OldSectionCode { get; set; }
        public string PositionCode { get; set; }
        /// <summary>
        /// The current position is held in CurrentPositionCode, not in an Old-prefixed name like
        /// the fields around it.
        /// </summary>
        public string CurrentPositionCode { get; set; }
        public string DepartmentCode { get; set; }
        public string OldDepartmentCode { get; set; }
        public string DivisionCode { get; set; }
        public string OldDivisionCode { get; set; }
        /// <summary>
        /// CreatedBy and CreationDate are required, while ModifiedBy and both modification dates
        /// stay null until they are set.
        /// </summary>
        public int CreatedBy { get; set; }
        public DateTime CreationDate { get; set; }
        public string CreationDateHijri { get; set; }
        public int? ModifiedBy { get; set; }
        public DateTime? ModificationDate { get; set; }
        public string ModificationDateHijri { get; set; }

        public virtual Employee EmployeesCodeNavgation { get; set; }
        public virtual WfTrack TrackCodeNavgation { get; set; }
        public virtual SecurityUser CreatorUserCodeNavgation { get; set; }
        /// <summary>
        /// Two references share the WfRequestStatus type, one named for DepartmentApproval and one
        /// for HRApproval. Nothing here binds either reference to its code.
        /// </summary>
        public virtual WfRequestStatus DepartmentApprovalStatusCodeNavgation { get; set; }
        public virtual WfRequestStatus HRApprovalStatusCodeNavgation { get; set; }
        public virtual PromotionReasons PromotionReasonsCodeNagation { get; set; }
        public virtual Location LocationCodeNavgation { get; set; }
        public virtual Levels LevelCodeNavigationCodeNavgation { get; set; }
        public virtual Section SectionCodeNavgation { get; set; }
        public virtual Position PositionCodeNavgation { get; set; }
        public virtual ICollection<PromotionRequestSignature> PromotionRequestSignatureNavigation { get; set; }
        public virtual ICollection<PromotionRequestDetail> PromotionRequestDetailNavigation { get; set; }
        public virtual ICollection<PromotionRequestCondition> PromotionRequestConditionNangation { get; set; }
    }
}
