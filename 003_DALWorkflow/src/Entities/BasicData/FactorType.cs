/*
 * Lookup of a factor type: an integer code, Name and Arabic_Name.
 */
namespace DAL.Workflow.Entities.BasicData
{
    public partial class FactorType
    {
        public int FactorTypeCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
