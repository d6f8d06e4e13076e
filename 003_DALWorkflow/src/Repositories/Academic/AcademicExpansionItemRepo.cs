/*
 * Repository for Academic_ExpansionItem rows; all reading and writing comes from
 * AcademicLookupRepo, which finds rows by int key.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities.Academic;
using DAL.Workflow.IRepositories.Academic;

namespace DAL.Workflow.Repositories.Academic
{
    public class AcademicExpansionItemRepo : AcademicLookupRepo<Academic_ExpansionItem>, IAcademicExpansionItemRepo<Academic_ExpansionItem>
    {
        public AcademicExpansionItemRepo(WorkflowContext context) : base(context)
        {
        }
    }
}
