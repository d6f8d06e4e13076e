/*
 * Repository for Academic_Partener rows; AcademicLookupRepo supplies every read and write, by int
 * key.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities.Academic;
using DAL.Workflow.IRepositories.Academic;

namespace DAL.Workflow.Repositories.Academic
{
    public class AcademicPartnerRepo : AcademicLookupRepo<Academic_Partener>, IAcademicPartnerRepo<Academic_Partener>
    {
        public AcademicPartnerRepo(WorkflowContext context) : base(context)
        {
        }
    }
}
