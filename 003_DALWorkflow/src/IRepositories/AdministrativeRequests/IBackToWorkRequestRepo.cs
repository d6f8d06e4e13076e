using DAL.Workflow.Entities;
using DAL.Workflow.Entities.AdministrativeRequests;
using DAL.Workflow.Models;
using DALTATO.ExtensionMethods.Paging;

namespace DAL.Workflow.IRepositories.AdministrativeRequests
{
    /// <summary>
    /// Contract for back to work requests; Add and Edit take the detail entity, and other methods
    /// use the master request.
    /// </summary>
    public interface IBackToWorkRequestRepo
    {
        PagingResult<WfMasterRequest> GetAll(RequestSearchModel search);
        WfMasterRequest GetById(int id);
        WfMasterRequest GetDetails(int id);
        WfMasterRequest GetWithOutSigById(int id);

        void Add(BackToWorkRequest entity);
        void Edit(BackToWorkRequest entity);
        void Remove(WfMasterRequest entity);
    }
}
