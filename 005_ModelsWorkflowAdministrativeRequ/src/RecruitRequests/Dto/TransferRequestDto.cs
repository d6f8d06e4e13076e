/*
 * Describes a transfer request keyed by MasterRequestCode as old and new pairs of cost center,
 * department, division, position, section and level, each a code with a display name. Department,
 * division, position and section pairs also carry old and new navigation DTOs; cost center and
 * level have none here.
 */
namespace Models.Workflow.RecruitRequests.Dto
{
    public class TransferRequestDto
    {
        public int MasterRequestCode { get; set; }
        /// <summary>
        /// The cost center codes and their names sit in separate string properties, with no
        /// navigation tying them together.
        /// </summary>
        public string CostCenter { get; set; }
        public string CostCenterName { get; set; }
        public string NewCostCenter { get; set; }
        public string NewCostCenterName { get; set; }
        public string OldDepartmentCode { get; set; }
        public string OldDepartmentName { get; set; }
        public string NewDepartmentCode { get; set; }
        public string NewDepartmentName { get; set; }
        public string OldDivisionCode { get; set; }
        public string OldDivisionName { get; set; }
        public string NewDivisionCode { get; set; }
        public string NewDivisionName { get; set; }
        public string OldPositionCode { get; set; }
        public string OldPositionName { get; set; }
        public string NewPositionCode { get; set; }
        public string NewPositionName { get; set; }
        public string OldSectionCode { get; set; }
        public string OldSectionName { get; set; }
        public string NewSectionCode { get; set; }
        public string NewSectionName { get; set; }
        /// <summary>
        /// Level codes are nullable bytes, unlike the string codes of the other pairs, so an unset
        /// level reads null.
        /// </summary>
        public byte? OldLevelCode { get; set; }
        public string OldLevelName { get; set; }
        public byte? NewLevelCode { get; set; }
        public string NewLevelName { get; set; }
        public WfMasterRequestDto MasterRequestCodeNavigation { get; set; }
        public DepartmentDto OldDepartmentCodeNavigation { get; set; }
        public DepartmentDto NewDepartmentCodeNavigation { get; set; }
        public DivisionDto OldDivisionCodeNavigation { get; set; }
        public DivisionDto NewDivisionCodeNavigation { get; set; }
        public PositionDto OldPositionCodeNavigation { get; set; }
        public PositionDto NewPositionCodeNavigation { get; set; }
        public SectionDto OldSectionCodeNavigation { get; set; }
        public SectionDto NewSectionCodeNavigation { get; set; }
    }
}
