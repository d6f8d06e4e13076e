/*
 * Holds one salary band's optional amount and item value with its basis name in Arabic and
 * English.
 */
namespace DAL.Workflow.Entities
{
    public partial class SalaryItem
    {
        public int BandCode { get; set; }
        public double? Amount { get; set; }
        public double? ItemValue { get; set; }
        public string BasisNameAr { get; set; }
        public string BasisNameEn { get; set; }
    }
}
