using DAL.Workflow.Entities;
using DAL.Workflow.Entities.AdministrativeRequests;
using DAL.Workflow.Models;
using DALTATO.ExtensionMethods.Paging;

namespace DAL.Workflow.IRepositories.AdministrativeRequests
{
    /// <summary>
    /// Contract for change of section or department requests, with the common paging and lookup
    /// members.
    /// </summary>
    public interface IChangeSectionDepartRequestRepo 
    {
        PagingResult<WfMasterRequest> GetAll(RequestSearchModel search);
        WfMasterRequest GetById(int id);
        WfMasterRequest GetDetails(int id);
        WfMasterRequest GetWithOutSigById(int id);
        void Add(ChangeSectionDepartRequest entity);
        void Edit(ChangeSectionDepartRequest entity);
        void Remove(WfMasterRequest entity);
    }
}
