/*
 * Repository for the sponsor role lookup. It adds no members and takes all its behaviour from
 * AcademicLookupRepo over the given WorkflowContext.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities.Academic;
using DAL.Workflow.IRepositories.Academic;

namespace DAL.Workflow.Repositories.Academic
{
    public class AcademicSponserRoleRepo : AcademicLookupRepo<Academic_SponserRole>, IAcademicSponserRoleRepo<Academic_SponserRole>
    {
        public AcademicSponserRoleRepo(WorkflowContext context) : base(context)
        {
        }
    }
}
