/*
 * Partial entity class with a readable and settable integer RelevanceTypeCode.
 */
namespace DAL.Workflow.Entities.Academic
{
    public partial class Academic_RelevanceType
    {
        public int RelevanceTypeCode { get; set; }
    }
}
