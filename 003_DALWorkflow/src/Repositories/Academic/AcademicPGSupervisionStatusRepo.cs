/*
 * Repository for Academic_PgsupervisionStatus rows; all reading and writing comes from
 * AcademicLookupRepo, which finds rows by int key.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities.Academic;
using DAL.Workflow.IRepositories.Academic;

namespace DAL.Workflow.Repositories.Academic
{
    public class AcademicPGSupervisionStatusRepo : AcademicLookupRepo<Academic_PgsupervisionStatus>, IAcademicPGSupervisionStatusRepo<Academic_PgsupervisionStatus>
    {
        public AcademicPGSupervisionStatusRepo(WorkflowContext context) : base(context)
        {
        }
    }
}
