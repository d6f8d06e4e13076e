/*
 * Position record: string code, names, and an optional salary budget, maximum and minimum. Nothing
 * here checks MinimumSalary against MaximumSalary.
 */
namespace DAL.Workflow.Entities
{
    public partial class Position
    {
        public string PositionCode { get; set; }
        public string Name { get; set; }
        public string ArabicName { get; set; }
        public double? SalaryBudget { get; set; }
        public double? MaximumSalary { get; set; }
        public double? MinimumSalary { get; set; }
    }
}
