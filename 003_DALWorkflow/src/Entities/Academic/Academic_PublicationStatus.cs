/*
 * Partial entity class with a readable and settable integer PublicationStatusCode.
 */
namespace DAL.Workflow.Entities.Academic
{
    public partial class Academic_PublicationStatus
    {
        public int PublicationStatusCode { get; set; }
    }
}
