/*
 * Repository for Academic_CourseLevel rows; all reading and writing comes from AcademicLookupRepo,
 * which finds rows by int key.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities.Academic;
using DAL.Workflow.IRepositories.Academic;

namespace DAL.Workflow.Repositories.Academic
{
    public class AcademicCourseLevelRepo : AcademicLookupRepo<Academic_CourseLevel>, IAcademicCourseLevelRepo<Academic_CourseLevel>
    {
        public AcademicCourseLevelRepo(WorkflowContext context) : base(context)
        {
        }
    }
}
