/*
 * Declares access to new section/department requests. Reads return WfMasterRequest, Add and Edit
 * take NewSectionDepartRequest, and Remove takes the master.
 */
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.AdministrativeRequests;
using DAL.Workflow.Models;
using DALTATO.ExtensionMethods.Paging;

namespace DAL.Workflow.IRepositories.AdministrativeRequests
{
    public interface INewSectionDepartRequestRepo 
    {
        PagingResult<WfMasterRequest> GetAll(RequestSearchModel search);
        WfMasterRequest GetById(int id);
        WfMasterRequest GetDetails(int id);
        WfMasterRequest GetWithOutSigById(int id);
        void Add(NewSectionDepartRequest entity);
        void Edit(NewSectionDepartRequest entity);
        void Remove(WfMasterRequest entity);
    }
}
