/*
 * Repository for Academic_CurricularActivityType rows; all reading and writing comes from
 * AcademicLookupRepo, which finds rows by their int key.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities.Academic;
using DAL.Workflow.IRepositories.Academic;

namespace DAL.Workflow.Repositories.Academic
{
    public class AcademicCurricularActivityTypeRepo : AcademicLookupRepo<Academic_CurricularActivityType>, IAcademicCurricularActivityTypeRepo<Academic_CurricularActivityType>
    {
        public AcademicCurricularActivityTypeRepo(WorkflowContext context) : base(context)
        {
        }
    }
}
