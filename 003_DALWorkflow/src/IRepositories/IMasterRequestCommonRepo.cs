/*
 * A contract without IDisposable for reading and removing master requests; unlike the other
 * request contracts, GetAll returns a PagingResult.
 */
using DAL.Workflow.Entities;
using DAL.Workflow.Models;
using DALTATO.ExtensionMethods.Paging;

namespace DAL.Workflow.IRepositories
{
    public interface IMasterRequestCommonRepo
    {
        PagingResult<WfMasterRequest> GetAll(RequestSearchModel search);
        WfMasterRequest GetById(int id);

        WfMasterRequest GetDetails(int id);

        WfMasterRequest GetWithOutSigById(int id);
        void Remove(WfMasterRequest entity);
    }
}
