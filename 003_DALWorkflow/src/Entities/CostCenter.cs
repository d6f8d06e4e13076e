/*
 * Cost center record: the string CostCenter1 plus English and Arabic names.
 */
namespace DAL.Workflow.Entities
{
    public partial class CostCenter
    {
        public string CostCenter1 { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
