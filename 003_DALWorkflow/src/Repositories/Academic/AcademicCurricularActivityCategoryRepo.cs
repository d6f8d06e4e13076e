/*
 * Repository for Academic_CurricularActivityCategory rows; all reading and writing is inherited
 * from AcademicLookupRepo, which looks rows up by int key.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities.Academic;
using DAL.Workflow.IRepositories.Academic;

namespace DAL.Workflow.Repositories.Academic
{
    public class AcademicCurricularActivityCategoryRepo : AcademicLookupRepo<Academic_CurricularActivityCategory>, IAcademicCurricularActivityCategoryRepo<Academic_CurricularActivityCategory>
    {
        public AcademicCurricularActivityCategoryRepo(WorkflowContext context) : base(context)
        {
        }
    }
}
