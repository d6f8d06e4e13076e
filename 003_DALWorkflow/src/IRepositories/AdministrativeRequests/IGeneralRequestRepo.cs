/*
 * Declares access to general requests. Reads return WfMasterRequest, paged or by id. Add and Edit
 * take GeneralsRequest, and Remove takes the master request.
 */
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.AdministrativeRequests;
using DAL.Workflow.Models;
using DALTATO.ExtensionMethods.Paging;
using System.Collections.Generic;

namespace DAL.Workflow.IRepositories.AdministrativeRequests
{
    public interface IGeneralRequestRepo
    {
        PagingResult<WfMasterRequest> GetAll(RequestSearchModel search);
        WfMasterRequest GetById(int id);
        WfMasterRequest GetDetails(int id);
        WfMasterRequest GetWithOutSigById(int id);
        /// <summary>
        /// Takes only a request type code and returns a list of master requests, not a bool.
        /// </summary>
        List<WfMasterRequest> CheckRequest(int RequestTypeCode);
        void Add(GeneralsRequest entity);
        void Edit(GeneralsRequest entity);
        void Remove(WfMasterRequest entity);
    }
}
