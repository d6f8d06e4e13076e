/*
 * Repository for Academic_CommitteeRole rows; all reading and writing comes from
 * AcademicLookupRepo, which finds rows by int key.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities.Academic;
using DAL.Workflow.IRepositories.Academic;

namespace DAL.Workflow.Repositories.Academic
{
    public class AcademicCommitteeRoleRepo : AcademicLookupRepo<Academic_CommitteeRole>, IAcademicCommitteeRoleRepo<Academic_CommitteeRole>
    {
        public AcademicCommitteeRoleRepo(WorkflowContext context) : base(context)
        {
        }
    }
}
