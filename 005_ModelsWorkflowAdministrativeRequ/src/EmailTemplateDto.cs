/*
 * A mail template: its type code, subject and body text, and an optional subject append code.
 */
namespace Models.Workflow
{
    public class EmailTemplateDto
    {
        public byte EmailTemplateTypeCode { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public byte? SubjectAppendCode { get; set; }
    }
}
