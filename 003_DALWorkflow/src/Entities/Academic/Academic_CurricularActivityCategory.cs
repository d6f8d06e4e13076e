/*
 * Partial entity class with a readable and settable integer CurricularActivityCategoryCode.
 */
namespace DAL.Workflow.Entities.Academic
{
    public partial class Academic_CurricularActivityCategory
    {
        public int CurricularActivityCategoryCode { get; set; }
    }
}
