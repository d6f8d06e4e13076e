/*
 * Repository for the Scopus category lookup. It adds no members and takes all its behaviour from
 * AcademicLookupRepo over the given WorkflowContext.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities.Academic;
using DAL.Workflow.IRepositories.Academic;

namespace DAL.Workflow.Repositories.Academic
{
    public class AcademicScopusCategoryRepo : AcademicLookupRepo<Academic_ScopusCategory>, IAcademicScopusCategoryRepo<Academic_ScopusCategory>
    {
        public AcademicScopusCategoryRepo(WorkflowContext context) : base(context)
        {
        }
    }
}
