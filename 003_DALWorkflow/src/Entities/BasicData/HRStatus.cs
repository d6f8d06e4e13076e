/*
 * Entity for an HR status, holding only its integer code.
 */
namespace DAL.Workflow.Entities.BasicData
{
    public partial class HRStatus
    {
        public int HRStatusCode { get; set; }
    }
}
