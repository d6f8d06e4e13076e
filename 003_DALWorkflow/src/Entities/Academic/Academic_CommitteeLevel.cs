/*
 * Partial entity class with a readable and settable integer CommitteeLevelCode.
 */
namespace DAL.Workflow.Entities.Academic
{
    public partial class Academic_CommitteeLevel
    {
        public int CommitteeLevelCode { get; set; }
    }
}
