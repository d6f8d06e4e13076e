/*
 * Repository for Academic_FundStatus rows; AcademicLookupRepo supplies every read and write, by
 * int key.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities.Academic;
using DAL.Workflow.IRepositories.Academic;

namespace DAL.Workflow.Repositories.Academic
{
    public class AcademicFundStatusRepo : AcademicLookupRepo<Academic_FundStatus>, IAcademicFundStatusRepo<Academic_FundStatus>
    {
        public AcademicFundStatusRepo(WorkflowContext context) : base(context)
        {
        }
    }
}
