/*
 * Lookup of a condition category: an integer code, Name and Arabic_Name.
 */
namespace DAL.Workflow.Entities.BasicData
{
    public partial class ConditionCategory
    {
        public int ConditionCategoryCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
