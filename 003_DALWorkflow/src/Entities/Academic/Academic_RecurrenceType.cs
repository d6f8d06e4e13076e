/*
 * Partial entity class with a readable and settable integer RecurrenceTypeCode.
 */
namespace DAL.Workflow.Entities.Academic
{
    public partial class Academic_RecurrenceType
    {
        public int RecurrenceTypeCode { get; set; }
    }
}
