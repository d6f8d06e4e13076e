/*
 * A financial payment type lookup row: its code, Name and Arabic_Name.
 */
namespace Models.Workflow.BasicData.Dto
{
    public class FinancialPaymentTypeDto
    {
        public int FinancialPaymentTypeCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
