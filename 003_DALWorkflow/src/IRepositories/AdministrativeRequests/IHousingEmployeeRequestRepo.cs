/*
 * Declares access to employee housing requests. Reads return WfMasterRequest, and Add and Edit
 * take HousingEmployeeRequest while Remove takes the master.
 */
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.AdministrativeRequests;
using DAL.Workflow.Models;
using DALTATO.ExtensionMethods.Paging;

namespace DAL.Workflow.IRepositories.AdministrativeRequests
{
    public interface IHousingEmployeeRequestRepo
    {
        PagingResult<WfMasterRequest> GetAll(RequestSearchModel search);
        WfMasterRequest GetById(int id);
        WfMasterRequest GetDetails(int id);
        WfMasterRequest GetWithOutSigById(int id);
        /// <summary>
        /// Returns a bool for one master request code; callers can query this before removing or
        /// editing.
        /// </summary>
        bool CheckHaveAnySignatureDoneAndNotCanceled(int masterRequestCode);
        void Add(HousingEmployeeRequest entity);
        void Edit(HousingEmployeeRequest entity);
        void Remove(WfMasterRequest entity);
    }
}
