/*
 * Partial entity class with a readable and settable integer ScopusCategoryCode.
 */
namespace DAL.Workflow.Entities.Academic
{
    public partial class Academic_ScopusCategory
    {
        public int ScopusCategoryCode { get; set; }
    }
}
