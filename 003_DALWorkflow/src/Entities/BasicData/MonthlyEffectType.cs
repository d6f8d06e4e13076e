/*
 * Monthly effect type code, with optional limits by days after hiring and by request count.
 */
namespace DAL.Workflow.Entities.BasicData
{
    public partial class MonthlyEffectType
    {
        public int MonthlyEffectTypeCode { get; set; }
        public int? DaysCountAfterHiring { get; set; }
        public int? MaxRequestCount { get; set; }
        public byte? MaxRequestCountType { get; set; }
    }
}
