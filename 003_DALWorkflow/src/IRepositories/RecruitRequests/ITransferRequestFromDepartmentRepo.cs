/*
 * Describes storage for TransferRequest entries read back as WfMasterRequest objects, with a
 * cost-center update and queries over position conditions keyed by a string position code.
 */
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.BasicData;
using DAL.Workflow.Entities.RecruitRequests;

using DAL.Workflow.Models;
using DALTATO.ExtensionMethods.Paging;
using System.Collections.Generic;

namespace DAL.Workflow.IRepositories.RecruitRequests
{
    public interface ITransferRequestFromDepartmentRepo
    {
        PagingResult<WfMasterRequest> GetAll(RequestSearchModel search);
        WfMasterRequest GetById(int id);
        WfMasterRequest GetByIdWithOldDataNavigations(int id);
        WfMasterRequest GetDetails(int id);
        WfMasterRequest GetWithOutSigById(int id);
        void Add(TransferRequest entity);
        void Edit(TransferRequest entity);
        void Remove(WfMasterRequest entity);
        /// <summary>
        /// The cost center is passed here as a string, while IPurchasesRequestRepo takes an int
        /// costCenterCode.
        /// </summary>
        void UpdateCostCenterInRequest(int masterRequestCode, string  costCenter);
       List<WfMasterRequestsCondition> GetRequestCondition(string positionCode, int masterRequestCode);
        /// <summary>
        /// Takes the string position code and a list of integer position condition codes, and
        /// returns PositionCondition objects.
        /// </summary>
        List<PositionCondition> GetpositionConditionsNotInRequestCondition(string positionCode, List<int> positionConditionCodes);
    }
}
