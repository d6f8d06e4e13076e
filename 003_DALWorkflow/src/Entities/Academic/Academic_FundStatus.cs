/*
 * Partial entity class with a readable and settable integer FundStatusCode.
 */
namespace DAL.Workflow.Entities.Academic
{
    public partial class Academic_FundStatus
    {
        public int FundStatusCode { get; set; }
    }
}
