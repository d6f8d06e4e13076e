/*
 * A scholarship type: its code, names, and HiringFromMonths, an int month count.
 */
namespace Models.Workflow.BasicData.Dto
{
    public class ScholarshipTypeDto
    {
        public int ScholarshipTypeCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public int HiringFromMonths { get; set; }
    }
}
