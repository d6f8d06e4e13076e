namespace DAL.Workflow.Entities.BasicData
{
    public partial class TimePermissionsKind
    {
        public byte ComeLateOrOutEarly { get; set; }
    }
}
