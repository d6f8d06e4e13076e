/*
 * Partial entity class with a readable and settable integer CommitteeCategoryCode.
 */
namespace DAL.Workflow.Entities.Academic
{
    public partial class Academic_CommitteeCategory
    {
        public int CommitteeCategoryCode { get; set; }
    }
}
