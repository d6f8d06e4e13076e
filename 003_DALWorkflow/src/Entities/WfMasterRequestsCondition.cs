/*
 * Attaches a condition to a master request, holding both a ConditionCode and a
 * PositionConditionCode, the latter navigating to a PositionCondition.
 */
namespace DAL.Workflow.Entities
{
    public partial class WfMasterRequestsCondition
    {
        public int MasterRequestConditionCode { get; set; }
        public int MasterRequestCode { get; set; }
        public int ConditionCode { get; set; }
        public int PositionConditionCode { get; set; }

        public virtual WfMasterRequest MasterRequestCodeNavigation { get; set; }
        public virtual BasicData.PositionCondition PositionConditionCodeNavigaton { get; set; }
    }
}
