/*
 * Declares the scholarship request contract: paged search, reads and Remove work on
 * WfMasterRequest keyed by int, while Add and Edit take the narrower ScholarshipRequest, so
 * callers handle both types.
 */
using DAL.Workflow.Entities;
using DAL.Workflow.Models;
using DALTATO.ArchitectureBase.IRepositories;
using DALTATO.ExtensionMethods.Paging;
using DAL.Workflow.Entities.AdministrativeRequests;

namespace DAL.Workflow.IRepositories.AdministrativeRequests
{
    public interface IScholarshipRequestRepo 
    {
        PagingResult<WfMasterRequest> GetAll(RequestSearchModel search);
        WfMasterRequest GetById(int id);
        WfMasterRequest GetDetails(int id);
        WfMasterRequest GetWithOutSigById(int id);
        void Add(ScholarshipRequest entity);
        void Edit(ScholarshipRequest entity);
        void Remove(WfMasterRequest entity);
    }
}
