/*
 * Partial entity class with a readable and settable integer SemesterCode.
 */
namespace DAL.Workflow.Entities.Academic
{
    public partial class Academic_Semester
    {
        public int SemesterCode { get; set; }
    }
}
