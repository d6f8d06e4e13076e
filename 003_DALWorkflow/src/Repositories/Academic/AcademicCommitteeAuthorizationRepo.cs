/*
 * Repository for Academic_CommitteeAuthorization rows; all reading and writing comes from
 * AcademicLookupRepo, which finds rows by int key.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities.Academic;
using DAL.Workflow.IRepositories.Academic;

namespace DAL.Workflow.Repositories.Academic
{
    public class AcademicCommitteeAuthorizationRepo : AcademicLookupRepo<Academic_CommitteeAuthorization>, IAcademicCommitteeAuthorizationRepo<Academic_CommitteeAuthorization>
    {
        public AcademicCommitteeAuthorizationRepo(WorkflowContext context) : base(context)
        {
        }
    }
}
