namespace DAL.Workflow.Entities.BasicData
{
    public partial class ScholarshipType
    {
        public int ScholarshipTypeCode { get; set; }
    }
}
