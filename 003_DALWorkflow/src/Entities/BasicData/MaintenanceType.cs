namespace DAL.Workflow.Entities.BasicData
{
    public partial class MaintenanceType
    {
        public int MaintenanceTypeCode { get; set; }
    }
}
