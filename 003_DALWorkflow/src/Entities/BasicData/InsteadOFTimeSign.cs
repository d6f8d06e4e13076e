/*
 * Entity holding only the InsteadOFTimeSignCode integer.
 */
namespace DAL.Workflow.Entities.BasicData
{
    public partial class InsteadOFTimeSign
    {
        public int InsteadOFTimeSignCode { get; set; }
    }
}
