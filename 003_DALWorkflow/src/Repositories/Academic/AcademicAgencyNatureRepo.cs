/*
 * Repository for Academic_AgencyNature rows; all reading and writing comes from
 * AcademicLookupRepo, keyed by int primary key.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities.Academic;
using DAL.Workflow.IRepositories.Academic;

namespace DAL.Workflow.Repositories.Academic
{
    public class AcademicAgencyNatureRepo : AcademicLookupRepo<Academic_AgencyNature>, IAcademicAgencyNatureRepo<Academic_AgencyNature>
    {
        public AcademicAgencyNatureRepo(WorkflowContext context) : base(context)
        {
        }
    }
}
