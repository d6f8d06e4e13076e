/*
 * Describes storage for AssignmentRequest entries: a paged search, three reads returning
 * WfMasterRequest by integer id, writes taking the AssignmentRequest, and removal taking the
 * master request.
 */
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.RecruitRequests;

using DAL.Workflow.Models;
using DALTATO.ExtensionMethods.Paging;


namespace DAL.Workflow.IRepositories.RecruitRequests
{
    public interface IAssignmentRequestRepo
    {
        PagingResult<WfMasterRequest> GetAll(RequestSearchModel search);
        WfMasterRequest GetById(int id);
        WfMasterRequest GetDetails(int id);
        WfMasterRequest GetWithOutSigById(int id);
        void Add(AssignmentRequest entity);
        void Edit(AssignmentRequest entity);
        void Remove(WfMasterRequest entity);
    }
}
