/*
 * Describes storage for ConslidatedPurchasesRequest entries, read back as WfMasterRequest objects,
 * with a lookup of member requests, a check across several master request codes, and a flag
 * update.
 */
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.PurchasesRequests;

using DAL.Workflow.Models;
using DALTATO.ExtensionMethods.Paging;
using System.Collections.Generic;


namespace DAL.Workflow.IRepositories.PurchasesRequests
{
    public interface IConslidatedPurchasesRequestRepo
    {
        PagingResult<WfMasterRequest> GetAll(RequestSearchModel search);
        WfMasterRequest GetById(int id);
        List<WfMasterRequest> GetConslidatedPurchasesRequests(int? conslidatedPurchasesRequestCode);
        WfMasterRequest GetDetails(int id);
        WfMasterRequest GetWithOutSigById(int id);
        /// <summary>
        /// The consolidated code defaults to null, so callers may omit it; the master request codes
        /// list itself holds nullable ints.
        /// </summary>
        bool ValidatePurchasesRequestHasConslidatedPurchasesRequestBefore(List<int?> masterRequestCodes, int? conslidatedPurchasesRequestCode = null);
        void Add(ConslidatedPurchasesRequest entity);
        void Edit(ConslidatedPurchasesRequest entity);
        void Remove(WfMasterRequest entity);
        void UpdateHasPurchasesOrder(int id, bool hasPurchasesOrder);
    }
}
