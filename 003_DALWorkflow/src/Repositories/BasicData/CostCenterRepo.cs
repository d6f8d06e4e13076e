/*
 * Looks up a cost center by CostCenterCode through an injected WorkflowContext, which this
 * repository does not dispose.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities.BasicData;
using DAL.Workflow.IRepositories.BasicData;
using System.Linq;

namespace DAL.Workflow.Repositories.BasicData
{
    public class CostCenterRepo : ICostCenterRepo
    {
        private readonly WorkflowContext context;
        public CostCenterRepo(WorkflowContext context)
        {
            this.context = context;
        }

        public WfCostCenter GetById(int id)
        {
            // Returns null when no row has the given code.
            return context.WfCostCenters.FirstOrDefault(p => p.CostCenterCode == id);
        }
    }
}
