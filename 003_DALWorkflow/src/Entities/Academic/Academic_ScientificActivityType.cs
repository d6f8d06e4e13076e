/*
 * Partial entity class with a readable and settable integer ScientificActivityTypeCode.
 */
namespace DAL.Workflow.Entities.Academic
{
    public partial class Academic_ScientificActivityType
    {
        public int ScientificActivityTypeCode { get; set; }
    }
}
