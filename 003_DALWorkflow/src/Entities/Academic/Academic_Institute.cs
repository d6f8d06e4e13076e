/*
 * Partial entity class with a readable and settable integer InstituteCode.
 */
namespace DAL.Workflow.Entities.Academic
{
    public partial class Academic_Institute
    {
        public int InstituteCode { get; set; }
    }
}
