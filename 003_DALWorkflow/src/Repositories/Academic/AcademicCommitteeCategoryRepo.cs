/*
 * Repository for Academic_CommitteeCategory rows; AcademicLookupRepo supplies all reads and
 * writes, with rows found by their int key.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities.Academic;
using DAL.Workflow.IRepositories.Academic;

namespace DAL.Workflow.Repositories.Academic
{
    public class AcademicCommitteeCategoryRepo : AcademicLookupRepo<Academic_CommitteeCategory>, IAcademicCommitteeCategoryRepo<Academic_CommitteeCategory>
    {
        public AcademicCommitteeCategoryRepo(WorkflowContext context) : base(context)
        {
        }
    }
}
