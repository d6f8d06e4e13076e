/*
 * Repository for Academic_NURole rows; AcademicLookupRepo supplies every read and write, by int
 * key.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities.Academic;
using DAL.Workflow.IRepositories.Academic;

namespace DAL.Workflow.Repositories.Academic
{
    public class AcademicNURoleRepo : AcademicLookupRepo<Academic_NURole>, IAcademicNURoleRepo<Academic_NURole>
    {
        public AcademicNURoleRepo(WorkflowContext context) : base(context)
        {
        }
    }
}
