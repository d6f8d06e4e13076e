/*
 * Partial entity class with a readable and settable integer OutComeTypeCode.
 */
namespace DAL.Workflow.Entities.Academic
{
    public partial class Academic_OutComeType
    {
        public int OutComeTypeCode { get; set; }
    }
}
