/*
 * Partial entity class with a readable and settable integer CourseLevelCode.
 */
namespace DAL.Workflow.Entities.Academic
{
    public partial class Academic_CourseLevel
    {
        public int CourseLevelCode { get; set; }
    }
}
