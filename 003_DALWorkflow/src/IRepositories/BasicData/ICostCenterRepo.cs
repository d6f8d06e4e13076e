/*
 * Declares a single lookup that returns a WfCostCenter for an integer id.
 */
using DAL.Workflow.Entities.BasicData;

namespace DAL.Workflow.IRepositories.BasicData
{
    public interface ICostCenterRepo
    {
        WfCostCenter GetById(int id);
    }
}
