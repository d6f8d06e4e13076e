/*
 * Division record: string DivisionCode with English and Arabic names.
 */
namespace DAL.Workflow.Entities
{
    public partial class Division
    {
        public string DivisionCode { get; set; }
        public string Name { get; set; }
        public string ArabicName { get; set; }
    }
}
