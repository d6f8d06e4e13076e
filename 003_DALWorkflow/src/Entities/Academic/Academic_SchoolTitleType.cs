namespace DAL.Workflow.Entities.Academic
{
    public partial class Academic_SchoolTitleType
    {
        public int SchoolTitleTypeCode { get; set; }
    }
}
