/*
 * Partial entity class with a readable and settable integer AwardTypeCode.
 */
namespace DAL.Workflow.Entities.Academic
{
    public partial class Academic_AwardType
    {
        public int AwardTypeCode { get; set; }
    }
}
