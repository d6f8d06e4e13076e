/*
 * Lookup of a promotion reason: an integer code, Name and Arabic_Name.
 */
namespace DAL.Workflow.Entities.BasicData
{
    public partial class PromotionReasons
    {
        public int PromotionReasonCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
