/*
 * Pairs a scholarship type code with a contract code.
 */
namespace DAL.Workflow.Entities.BasicData
{
    public partial class ScholarshipTypeContract
    {
        public int ScholarshipTypeCode { get; set; }
        public int ContractCode { get; set; }
    }
}
