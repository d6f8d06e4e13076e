using DAL.Workflow.Entities;
using DAL.Workflow.Entities.AdministrativeRequests;
using DAL.Workflow.Models;
using DALTATO.ExtensionMethods.Paging;
using System.Collections.Generic;

namespace DAL.Workflow.IRepositories.AdministrativeRequests
{
    /// <summary>
    /// Here Add and Edit take the master request itself, unlike most request repositories.
    /// </summary>
    public interface IChangeEmployeeDataRequestRepo
    {
        PagingResult<WfMasterRequest> GetAll(RequestSearchModel search);
        WfMasterRequest GetById(int id);
        WfMasterRequest GetDetails(int id);
        WfMasterRequest GetWithOutSigById(int id);
        void Add(WfMasterRequest entitie);
        void Edit(WfMasterRequest entitie);
        void Remove(WfMasterRequest entity);
        /// <summary>
        /// Lookup list of the employee data types that a request may change.
        /// </summary>
        List<EmployeeDataType> GetEmployeeDataType();
    }
}
