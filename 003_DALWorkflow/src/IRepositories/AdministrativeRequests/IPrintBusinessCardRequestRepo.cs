/*
 * Declares access to business card printing requests. Reads return WfMasterRequest, Add and Edit
 * take PrintBusinessCardRequest, and Remove takes the master.
 */
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.AdministrativeRequests;
using DAL.Workflow.Models;
using DALTATO.ExtensionMethods.Paging;

namespace DAL.Workflow.IRepositories.AdministrativeRequests
{
    public interface IPrintBusinessCardRequestRepo
    {
        PagingResult<WfMasterRequest> GetAll(RequestSearchModel search);
        WfMasterRequest GetById(int id);
        WfMasterRequest GetDetails(int id);
        WfMasterRequest GetWithOutSigById(int id);
        void Add(PrintBusinessCardRequest entity);
        void Edit(PrintBusinessCardRequest entity);
        void Remove(WfMasterRequest entity);
    }
}
