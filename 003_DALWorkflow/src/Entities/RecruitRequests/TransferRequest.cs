/*
 * A transfer request tied to a master request that keeps old and new values side by side for cost
 * center, department, division, position, section and level. It has references for the old and new
 * department, division, position and section.
 */
namespace DAL.Workflow.Entities.RecruitRequests
{
    public partial class TransferRequest
    {
        public int MasterRequestCode { get; set; }
        /// <summary>
        /// The current cost center is named CostCenter, not OldCostCenter, and neither cost center
        /// has a reference property.
        /// </summary>
        public string CostCenter { get; set; }
        public string NewCostCenter { get; set; }
        public string OldDepartmentCode { get; set; }
        public string NewDepartmentCode { get; set; }
        public string OldDivisionCode { get; set; }
        public string NewDivisionCode { get; set; }
        public string OldPositionCode { get; set; }
        public string NewPositionCode { get; set; }
        public string OldSectionCode { get; set; }
        public string NewSectionCode { get; set; }
        /// <summary>
        /// Level codes are nullable bytes with no reference properties, unlike the string codes
        /// above.
        /// </summary>
        public byte? OldLevelCode { get; set; }
        public byte? NewLevelCode { get; set; }

        public virtual WfMasterRequest MasterRequestCodeNavigation { get; set; }
        public virtual Department OldDepartmentCodeNavigation { get; set; }
        public virtual Department NewDepartmentCodeNavigation { get; set; }
        public virtual Division OldDivisionCodeNavigation { get; set; }
        public virtual Division NewDivisionCodeNavigation { get; set; }
        public virtual Position OldPositionCodeNavigation { get; set; }
        public virtual Position NewPositionCodeNavigation { get; set; }
        public virtual Section OldSectionCodeNavigation { get; set; }
        public virtual Section NewSectionCodeNavigation { get; set; }
    }
}
