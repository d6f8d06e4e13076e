/*
 * Partial entity class with a readable and settable integer AuthorOrderCode.
 */
namespace DAL.Workflow.Entities.Academic
{
    public partial class Academic_AuthorOrder
    {
        public int AuthorOrderCode { get; set; }
    }
}
