/*
 * Repository for the research profile type lookup. It adds no members and takes all its behaviour
 * from AcademicLookupRepo over the given WorkflowContext.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities.Academic;
using DAL.Workflow.IRepositories.Academic;

namespace DAL.Workflow.Repositories.Academic
{
    public class AcademicResearchProfileTypeRepo : AcademicLookupRepo<Academic_ResearchProfileType>, IAcademicResearchProfileTypeRepo<Academic_ResearchProfileType>
    {
        public AcademicResearchProfileTypeRepo(WorkflowContext context) : base(context)
        {
        }
    }
}
