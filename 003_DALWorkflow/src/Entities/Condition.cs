/*
 * A condition record with a code, names and an optional ConditioncategoryCode, plus a
 * ConditionCategory reference that nothing here keeps in step with that code.
 */
using DAL.Workflow.Entities.BasicData;

namespace DAL.Workflow.Entities
{
    public partial class Condition
    {
        public int ConditionCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public int? ConditioncategoryCode { get; set; }

        public virtual ConditionCategory ConditionCategoryCodeNavgation { get; set; }
    }
}
