/*
 * Describes storage for purchases requests, read back as WfMasterRequest objects for search and
 * single reads but as PurchasesRequest or PurchasesRequestDetail lists for consolidation queries.
 */
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.PurchasesRequests;

using DAL.Workflow.Models;
using DALTATO.ExtensionMethods.Paging;
using System.Collections.Generic;


namespace DAL.Workflow.IRepositories.PurchasesRequests
{
   public interface IPurchasesRequestRepo
    {
        PagingResult<WfMasterRequest> GetAll(RequestSearchModel search);
        WfMasterRequest GetById(int id);
        WfMasterRequest GetDetails(int id);
        WfMasterRequest GetWithOutSigById(int id);

        List<PurchasesRequest> GetNotConslidatedPurchasesRequests(int? conslidatedPurchasesRequestCode);
        List<PurchasesRequestDetail> GetSummaryDetailsOfPurchasesRequests(List<int> purchasesRequestCodes);
        /// <summary>
        /// masterRequestCode defaults to null, so callers may omit it and pass only the cost center
        /// and date.
        /// </summary>
        bool ValidateDuplicateRequestByRequestDateAndCostCenter(int costCenterCode, System.DateTime requestDate, int? masterRequestCode = null);

        void Add(PurchasesRequest entity);
        void Edit(PurchasesRequest entity);
        void Remove(WfMasterRequest entity);
        /// <summary>
        /// Takes a list of nullable request codes alongside one non-nullable consolidated code.
        /// </summary>
        void UpdateConslidatedPurchasesRequestCodeForPurchasesRequest(List<int?> purchasesRequestCodes, int conslidatedPurchasesRequestCode);
    }
}
