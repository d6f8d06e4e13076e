/*
 * Repository for Academic_Institute rows; AcademicLookupRepo supplies every read and write, by int
 * key.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities.Academic;
using DAL.Workflow.IRepositories.Academic;

namespace DAL.Workflow.Repositories.Academic
{
    public class AcademicInstituteRepo : AcademicLookupRepo<Academic_Institute>, IAcademicInstituteRepo<Academic_Institute>
    {
        public AcademicInstituteRepo(WorkflowContext context) : base(context)
        {
        }
    }
}
