/*
 * Partial entity class with a readable and settable integer NURoleCode.
 */
namespace DAL.Workflow.Entities.Academic
{
    public partial class Academic_NURole
    {
        public int NURoleCode { get; set; }
    }
}
