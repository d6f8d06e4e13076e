/*
 * Describes storage for client transfer requests: a search returning a plain List, lookups
 * returning WfClientMasterRequest objects, and writes that each return a string.
 */
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.ClientRequests;

using DAL.Workflow.Models;
using System.Collections.Generic;

namespace DAL.Workflow.IRepositories.ClientRequests
{
    public interface IClientTransferRequestRepo
    {
        List<WfClientMasterRequest> GetAll(RequestSearchModel search);

        WfClientMasterRequest GetById(int id);
        WfClientMasterRequest GetWithOutSigById(int id);
        string Add(ClientTransferRequest entity);
        string Edit(ClientTransferRequest entity);
        string Remove(WfClientMasterRequest entity);


    }
}
