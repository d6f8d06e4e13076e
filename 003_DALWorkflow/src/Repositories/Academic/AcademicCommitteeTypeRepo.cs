/*
 * Repository for Academic_CommitteeType rows; AcademicLookupRepo supplies every read and write,
 * with rows found by their int key.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities.Academic;
using DAL.Workflow.IRepositories.Academic;

namespace DAL.Workflow.Repositories.Academic
{
    public class AcademicCommitteeTypeRepo : AcademicLookupRepo<Academic_CommitteeType>, IAcademicCommitteeTypeRepo<Academic_CommitteeType>
    {
        public AcademicCommitteeTypeRepo(WorkflowContext context) : base(context)
        {
        }
    }
}
