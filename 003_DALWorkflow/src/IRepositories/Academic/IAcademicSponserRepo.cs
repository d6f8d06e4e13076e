/*
 * Declares access to Sponser requests. Paged and id reads return WfMasterRequest, Add and Edit
 * take Academic_Sponser, and Remove takes the master request.
 */
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.Academic;
using DAL.Workflow.Models;
using DALTATO.ExtensionMethods.Paging;

namespace DAL.Workflow.IRepositories.Academic
{
    public interface IAcademicSponserRepo
    {
        PagingResult<WfMasterRequest> GetAll(RequestSearchModel search);
        /// <summary>
        /// Here the paged search is filtered by a fund status code.
        /// </summary>
        PagingResult<WfMasterRequest> GetRequestsByType(RequestSearchModel search, int fundStatusCode);
        WfMasterRequest GetById(int id);
        WfMasterRequest GetDetails(int id);
        WfMasterRequest GetWithOutSigById(int id);
        void Add(Academic_Sponser entity);
        void Edit(Academic_Sponser entity);
        void Remove(WfMasterRequest entity);
    }
}
