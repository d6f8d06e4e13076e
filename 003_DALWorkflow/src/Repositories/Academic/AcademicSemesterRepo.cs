/*
 * Repository for the semester lookup. It adds no members and takes all its behaviour from
 * AcademicLookupRepo over the given WorkflowContext.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities.Academic;
using DAL.Workflow.IRepositories.Academic;

namespace DAL.Workflow.Repositories.Academic
{
    public class AcademicSemesterRepo : AcademicLookupRepo<Academic_Semester>, IAcademicSemesterRepo<Academic_Semester>
    {
        public AcademicSemesterRepo(WorkflowContext context) : base(context)
        {
        }
    }
}
