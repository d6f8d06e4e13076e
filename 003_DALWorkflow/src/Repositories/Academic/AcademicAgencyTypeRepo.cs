/*
 * Repository for Academic_AgencyType rows; AcademicLookupRepo supplies every read and write,
 * looked up by int key.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities.Academic;
using DAL.Workflow.IRepositories.Academic;

namespace DAL.Workflow.Repositories.Academic
{
    public class AcademicAgencyTypeRepo : AcademicLookupRepo<Academic_AgencyType>, IAcademicAgencyTypeRepo<Academic_AgencyType>
    {
        public AcademicAgencyTypeRepo(WorkflowContext context) : base(context)
        {
        }
    }
}
