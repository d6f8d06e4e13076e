/*
 * Repository for the scientific activity type lookup. It adds no members and takes all its
 * behaviour from AcademicLookupRepo over the given WorkflowContext.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities.Academic;
using DAL.Workflow.IRepositories.Academic;

namespace DAL.Workflow.Repositories.Academic
{
    public class AcademicScientificActivityTypeRepo : AcademicLookupRepo<Academic_ScientificActivityType>, IAcademicScientificActivityTypeRepo<Academic_ScientificActivityType>
    {
        public AcademicScientificActivityTypeRepo(WorkflowContext context) : base(context)
        {
        }
    }
}
