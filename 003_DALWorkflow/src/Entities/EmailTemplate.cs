/*
 * Email template: integer code and type, optional byte LevelCode and GeneralTypeCode, subject and
 * body text, and an optional SubjectAppendCode.
 */
namespace DAL.Workflow.Entities
{
    public partial class EmailTemplate
    {
        public int EmailTemplateCode { get; set; }
        public int EmailTemplateTypeCode { get; set; }
        public byte? LevelCode { get; set; }
        public byte? GeneralTypeCode { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public int? SubjectAppendCode { get; set; }
    }
}
