/*
 * A notification template's title and body, each in a plain and an Arabic form.
 */
namespace Models.Workflow
{
    public class MobileNotificationTemplateDto
    {
        public string Title { get; set; }
        public string Arabic_Title { get; set; }
        public string Body { get; set; }
        public string Arabic_Body { get; set; }
    }
}
