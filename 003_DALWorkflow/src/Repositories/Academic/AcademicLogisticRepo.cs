/*
 * Repository for Academic_Logistic rows; AcademicLookupRepo supplies every read and write, by int
 * key.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities.Academic;
using DAL.Workflow.IRepositories.Academic;

namespace DAL.Workflow.Repositories.Academic
{
    public class AcademicLogisticRepo : AcademicLookupRepo<Academic_Logistic>, IAcademicLogisticRepo<Academic_Logistic>
    {
        public AcademicLogisticRepo(WorkflowContext context) : base(context)
        {
        }
    }
}
