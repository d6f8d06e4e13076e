/*
 * Extends IMasterRequestCommonRepo with the writes and queries for FinancialPaymentHrRequest
 * entries, including a cost-center listing and signature file lookups.
 */
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.BasicData;
using DAL.Workflow.Entities.FinancialRequests;

using System.Collections.Generic;
using System.Linq;

namespace DAL.Workflow.IRepositories.FinancialRequests
{
    public interface IFinancialPaymentHrRequestRepo : IMasterRequestCommonRepo
    {
        void Add(FinancialPaymentHrRequest entity);
        void Edit(FinancialPaymentHrRequest entity);
        List<WfMasterRequest> GetEmployeeWfMasterRequest(int employeeId);
        IEnumerable<WfCostCenter> GetWFCostCenter();
        List<MasterRequestsSignatureFile> GetPreviousMasterRequestsSignatureFiles(int materRequestCode,  int? stepNumber);
        /// <summary>
        /// Unlike the List-returning previous-files query above, this returns IQueryable, so
        /// operators a caller adds become part of the query before it runs.
        /// </summary>
        IQueryable<MasterRequestsSignatureFile> GetMasterRequestsSignatureFiles(int materRequestCode);
    }
}
