/*
 * Repository for Academic_CommitteeLevel rows; all reading and writing comes from
 * AcademicLookupRepo, which finds rows by int key.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities.Academic;
using DAL.Workflow.IRepositories.Academic;

namespace DAL.Workflow.Repositories.Academic
{
    public class AcademicCommitteeLevelRepo : AcademicLookupRepo<Academic_CommitteeLevel>, IAcademicCommitteeLevelRepo<Academic_CommitteeLevel>
    {
        public AcademicCommitteeLevelRepo(WorkflowContext context) : base(context)
        {
        }
    }
}
