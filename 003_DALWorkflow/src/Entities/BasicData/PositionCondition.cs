/*
 * Links a position code to a condition, marks whether it is mandatory, and references the
 * condition row.
 */
namespace DAL.Workflow.Entities.BasicData
{
    public partial class PositionCondition
    {
        public int PositionConditionCode { get; set; }
        public string PositionCode { get; set; }
        public int ConditionCode { get; set; }
        public bool IsMandatory { get; set; }

        public virtual Condition ConditionCodeNavgation { get; set; }
    }
}
