/*
 * Holds nullable budget and actual integers for one pair of section and position codes.
 */
namespace DAL.Workflow.Entities.BasicData
{
    public partial class Budget
    {
        public string SectionCode { get; set; }
        public string PositionCode { get; set; }
        public int? Budget1 { get; set; }
        public int? Actual { get; set; }
    }
}
