namespace DAL.Workflow.Entities.BasicData
{
    public partial class EmailNotificationLog
    {
        public long EmailNotificationLogCode { get; set; }
    }
}
