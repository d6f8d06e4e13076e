/*
 * Repository for Academic_ActivityType rows; AcademicLookupRepo supplies all its reads and writes,
 * with rows found by their int key.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities.Academic;
using DAL.Workflow.IRepositories.Academic;

namespace DAL.Workflow.Repositories.Academic
{
    public class AcademicActivityTypeRepo : AcademicLookupRepo<Academic_ActivityType>, IAcademicActivityTypeRepo<Academic_ActivityType>
    {
        public AcademicActivityTypeRepo(WorkflowContext context) : base(context)
        {
        }
    }
}
