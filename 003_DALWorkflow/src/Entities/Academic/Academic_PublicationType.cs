/*
 * Partial entity class with a readable and settable integer PublicationTypeCode.
 */
namespace DAL.Workflow.Entities.Academic
{
    public partial class Academic_PublicationType
    {
        public int PublicationTypeCode { get; set; }
    }
}
