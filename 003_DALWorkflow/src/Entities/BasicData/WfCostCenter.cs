/*
 * A cost center record: integer code, English and Arabic names, and the string HirarchyCode.
 */
namespace DAL.Workflow.Entities.BasicData
{
    public partial class WfCostCenter
    {
        public int CostCenterCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public string HirarchyCode { get; set; }
    }
}
