/*
 * Partial entity class with a readable and settable integer PartenerCode.
 */
namespace DAL.Workflow.Entities.Academic
{
    public partial class Academic_Partener
    {
        public int PartenerCode { get; set; }
    }
}
