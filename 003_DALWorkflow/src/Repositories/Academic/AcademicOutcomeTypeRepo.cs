/*
 * Repository for Academic_OutComeType rows; all reading and writing comes from AcademicLookupRepo,
 * which finds rows by int key.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities.Academic;
using DAL.Workflow.IRepositories.Academic;

namespace DAL.Workflow.Repositories.Academic
{
    public class AcademicOutcomeTypeRepo : AcademicLookupRepo<Academic_OutComeType>, IAcademicOutcomeTypeRepo<Academic_OutComeType>
    {
        public AcademicOutcomeTypeRepo(WorkflowContext context) : base(context)
        {
        }
    }
}
