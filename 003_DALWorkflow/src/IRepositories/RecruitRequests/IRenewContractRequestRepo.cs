/*
 * Describes storage for RenewContractRequest entries: a paged search, three WfMasterRequest reads
 * by integer id, writes, removal by master request, and a void call taking a master request code.
 */
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.RecruitRequests;

using DAL.Workflow.Models;
using DALTATO.ExtensionMethods.Paging;


namespace DAL.Workflow.IRepositories.RecruitRequests
{
    public interface IRenewContractRequestRepo
    {
        PagingResult<WfMasterRequest> GetAll(RequestSearchModel search);
        WfMasterRequest GetById(int id);
        WfMasterRequest GetDetails(int id);
        WfMasterRequest GetWithOutSigById(int id);
        void Add(RenewContractRequest entity);
        void Edit(RenewContractRequest entity);
        void Remove(WfMasterRequest entity);
        void RenewContractDocumented(int masterRequestCode);
    }
}
