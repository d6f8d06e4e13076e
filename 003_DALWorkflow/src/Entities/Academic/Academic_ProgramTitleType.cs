namespace DAL.Workflow.Entities.Academic
{
    public partial class Academic_ProgramTitleType
    {
        public int ProgramTitleTypeCode { get; set; }
    }
}
