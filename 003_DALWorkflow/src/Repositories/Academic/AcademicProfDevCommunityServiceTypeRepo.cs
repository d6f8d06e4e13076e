/*
 * Repository for Academic_ProfDevCommunityServiceType rows; all reading and writing is inherited
 * from AcademicLookupRepo, which looks rows up by int key.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities.Academic;
using DAL.Workflow.IRepositories.Academic;

namespace DAL.Workflow.Repositories.Academic
{
    public class AcademicProfDevCommunityServiceTypeRepo : AcademicLookupRepo<Academic_ProfDevCommunityServiceType>, IAcademicProfDevCommunityServiceTypeRepo<Academic_ProfDevCommunityServiceType>
    {
        public AcademicProfDevCommunityServiceTypeRepo(WorkflowContext context) : base(context)
        {
        }
    }
}
