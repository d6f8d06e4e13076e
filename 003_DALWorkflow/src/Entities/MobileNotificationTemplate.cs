/*
 * Mobile notification template: integer code, notification type and request type codes, and a
 * title and body each in English and Arabic.
 */
namespace DAL.Workflow.Entities
{
    public partial class MobileNotificationTemplate
    {
        public int MobileNotificationTemplateCode { get; set; }
        public int NotificationType { get; set; }
        public int RequestTypeCode { get; set; }
        public string Title { get; set; }
        public string Arabic_Title { get; set; }
        public string Body { get; set; }
        public string Arabic_Body { get; set; }
    }
}
