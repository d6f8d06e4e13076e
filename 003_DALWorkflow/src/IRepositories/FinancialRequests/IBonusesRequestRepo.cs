/*
 * Describes storage for bonuses requests, which are read back as WfMasterRequest objects: a paged
 * search, three single-request reads, writes that take a BonusesRequest, and per-employee queries.
 */
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.FinancialRequests;

using DAL.Workflow.Models;
using DALTATO.ExtensionMethods.Paging;
using System.Collections.Generic;


namespace DAL.Workflow.IRepositories.FinancialRequests
{
    public interface IBonusesRequestRepo
    {
        PagingResult<WfMasterRequest> GetAll(RequestSearchModel search);
        WfMasterRequest GetById(int id);
        WfMasterRequest GetDetails(int id);
        WfMasterRequest GetWithOutSigById(int id);
        void Add(BonusesRequest entity);
        void Edit(BonusesRequest entity);
        void Remove(WfMasterRequest entity);
        List<WfMasterRequest> GetEmployeeWfMasterRequest(int employeeId);
        string GetEmployeeCostCenter(int employeeId);

        /// <summary>
        /// stepNumber is nullable, so callers may pass null as well as a step value.
        /// </summary>
        List<MasterRequestsSignatureFile> GetPreviousMasterRequestsSignatureFiles(int materRequestCode, int? stepNumber);
    }
}
