/*
 * Lists one penalty, keyed by a short code, in a category, with an optional amount value, four
 * numbered optional amounts and names.
 */
namespace DAL.Workflow.Entities.BasicData
{
    public partial class PenaltiesList
    {
        public short PenaltyCode { get; set; }
        public int PenaltyCategoryCode { get; set; }
        public double? AmountValue { get; set; }
        public double? Amount1 { get; set; }
        public double? Amount2 { get; set; }
        public double? Amount3 { get; set; }
        public double? Amount4 { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
