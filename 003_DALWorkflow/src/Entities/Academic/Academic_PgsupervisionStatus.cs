/*
 * Partial entity class with a readable and settable integer PgsupervisionStatusCode.
 */
namespace DAL.Workflow.Entities.Academic
{
    public partial class Academic_PgsupervisionStatus
    {
        public int PgsupervisionStatusCode { get; set; }
    }
}
