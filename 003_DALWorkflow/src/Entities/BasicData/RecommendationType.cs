/*
 * Defines a recommendation type with names, a mandatory-comment flag and an embedded Audit value.
 */
namespace DAL.Workflow.Entities.BasicData
{
    public partial class RecommendationType
    {
        public int RecommendationTypeCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public bool CommentMandatory { get; set; }
        public Audit Audit { get; set; }
    }
}
