/*
 * Partial entity class with a readable and settable integer ActivityTypeCode.
 */
namespace DAL.Workflow.Entities.Academic
{
    public partial class Academic_ActivityType
    {
        public int ActivityTypeCode { get; set; }
    }
}
