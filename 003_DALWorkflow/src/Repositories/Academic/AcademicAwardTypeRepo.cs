/*
 * Repository for Academic_AwardType rows; AcademicLookupRepo supplies every read and write, by int
 * key.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities.Academic;
using DAL.Workflow.IRepositories.Academic;

namespace DAL.Workflow.Repositories.Academic
{
    public class AcademicAwardTypeRepo : AcademicLookupRepo<Academic_AwardType>, IAcademicAwardTypeRepo<Academic_AwardType>
    {
        public AcademicAwardTypeRepo(WorkflowContext context) : base(context)
        {
        }
    }
}
