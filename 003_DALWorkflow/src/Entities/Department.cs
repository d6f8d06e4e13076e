/*
 * Department record: string code, English and Arabic names, and a string DivisionCode.
 */
namespace DAL.Workflow.Entities
{
    public partial class Department
    {
        public string DepartmentCode { get; set; }
        public string Name { get; set; }
        public string ArabicName { get; set; }
        public string DivisionCode { get; set; }
    }
}
