/*
 * Lookup of a financial payment type: an integer code, Name and Arabic_Name.
 */
namespace DAL.Workflow.Entities.BasicData
{
    public partial class FinancialPaymentType
    {
        public int FinancialPaymentTypeCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
