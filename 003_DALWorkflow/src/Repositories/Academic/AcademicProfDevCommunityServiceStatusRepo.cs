/*
 * Repository for Academic_ProfDevCommunityServiceStatus rows; all reading and writing is inherited
 * from AcademicLookupRepo, which looks rows up by int key.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities.Academic;
using DAL.Workflow.IRepositories.Academic;

namespace DAL.Workflow.Repositories.Academic
{
    public class AcademicProfDevCommunityServiceStatusRepo : AcademicLookupRepo<Academic_ProfDevCommunityServiceStatus>, IAcademicProfDevCommunityServiceStatusRepo<Academic_ProfDevCommunityServiceStatus>
    {
        public AcademicProfDevCommunityServiceStatusRepo(WorkflowContext context) : base(context)
        {
        }
    }
}
