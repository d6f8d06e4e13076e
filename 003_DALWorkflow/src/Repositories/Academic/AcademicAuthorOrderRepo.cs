/*
 * Repository for Academic_AuthorOrder rows; all reading and writing comes from AcademicLookupRepo,
 * which finds rows by int key.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities.Academic;
using DAL.Workflow.IRepositories.Academic;

namespace DAL.Workflow.Repositories.Academic
{
    public class AcademicAuthorOrderRepo : AcademicLookupRepo<Academic_AuthorOrder>, IAcademicAuthorOrderRepo<Academic_AuthorOrder>
    {
        public AcademicAuthorOrderRepo(WorkflowContext context) : base(context)
        {
        }
    }
}
