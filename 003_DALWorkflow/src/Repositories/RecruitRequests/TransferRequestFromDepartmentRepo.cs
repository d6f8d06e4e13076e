/*
 * Data access for transfer requests, built on MasterRequestRepo. The master-request reads wrap the
 * base queries with IncludeDetails, which loads the new department, division, position and section
 * for the request and for its parent. GetDetails and GetByIdWithOldDataNavigations also apply
 * IncludeOldData to load the old ones. Writes only stage changes on _context for the caller to
 * save. Two further queries read the conditions of a position that were chosen on a request, and
 * that position's conditions outside a given code list.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.BasicData;
using DAL.Workflow.Entities.RecruitRequests;
using DAL.Workflow.IRepositories.RecruitRequests;
using DAL.Workflow.Models;
using DALTATO.ExtensionMethods.Paging;
using Microsoft.EntityFrameworkCore;
using System.Collections.Generic;
using System.Linq;

namespace DAL.Workflow.Repositories.RecruitRequests
{
    public class TransferRequestFromDepartmentRepo : MasterRequestRepo, ITransferRequestFromDepartmentRepo
    {
        public TransferRequestFromDepartmentRepo(WorkflowContext context) : base(context)
        {
        }

        public new PagingResult<WfMasterRequest> GetAll(RequestSearchModel search)
        {
            return IncludeDetails(base.GetAll(search)).ToPagingResult(search.PagingRequest);
        }

        public new WfMasterRequest GetById(int id)
        {
            // Loads only the new placement; use GetByIdWithOldDataNavigations when the previous
            // department, division, position and section are needed.
            return IncludeDetails(GetMasterRequestById(id)).FirstOrDefault();
        }

        public WfMasterRequest GetByIdWithOldDataNavigations(int id)
        {
            // The two include helpers compose in either order, since each only adds paths to the
            // same query.
            return IncludeOldData(IncludeDetails(GetMasterRequestById(id))).FirstOrDefault();
        }

        public new WfMasterRequest GetDetails(int id)
        {
            return IncludeOldData(IncludeDetails(base.GetDetails(id))).FirstOrDefault();
        }

        public WfMasterRequest GetWithOutSigById(int id)
        {
            // Like GetById, this loads no old-data navigations.
            return IncludeDetails(GetMasterRequestWithOutSigById(id)).FirstOrDefault();
        }

        public void Add(TransferRequest entity)
        {
            _context.Set<TransferRequest>().Add(entity);
        }

        public void Edit(TransferRequest entity)
        {
            var row = _context.Set<TransferRequest>().FirstOrDefault(p => p.MasterRequestCode == entity.MasterRequestCode);
            // Copies scalar values only; navigations on the incoming entity are not applied.
            _context.Entry(row).CurrentValues.SetValues(entity);
        }

        /// <summary>
        /// Removes only the detail row; the navigation must be loaded, as GetById does.
        /// </summary>
        public new void Remove(WfMasterRequest entity)
        {
            _context.Set<TransferRequest>().Remove(entity.TransferRequestNavigations);
        }

        public void UpdateCostCenterInRequest(int masterRequestCode, string costCenter)
        {
            var row = _context.Set<TransferRequest>().FirstOrDefault(p => p.MasterRequestCode == masterRequestCode);
            row.CostCenter = costCenter;
            // The transfer row must exist, or the assignment above fails on null. Flagging only
            // CostCenter makes a save update that one column.
            _context.Entry(row).Property(x => x.CostCenter).IsModified = true;
        }

        /// <summary>
        /// The request's chosen conditions that belong to the position.
        /// </summary>
        public List<WfMasterRequestsCondition> GetRequestCondition(string positionCode, int masterRequestCode)
        {
            // The position filter goes through the PositionCondition navigation, so a chosen
            // condition of another position is left out; each result comes with its condition and
            // category loaded.
            return _context.Set<WfMasterRequestsCondition>()
                .Include(p => p.PositionConditionCodeNavigaton).ThenInclude(p => p.ConditionCodeNavgation).ThenInclude(p => p.ConditionCategoryCodeNavgation)
                .Where(p => p.MasterRequestCode == masterRequestCode && p.PositionConditionCodeNavigaton.PositionCode == positionCode)
                .ToList();
        }

        public List<PositionCondition> GetpositionConditionsNotInRequestCondition(string positionCode, List<int> positionConditionCodes)
        {
            // Given the PositionConditionCode values from GetRequestCondition, this returns the
            // position's remaining conditions. Example: position P has conditions 1, 2 and 3 and
            // the list holds 2, so 1 and 3 come back; an empty list returns all three.
            return _context.Set<PositionCondition>()
                .Include(p => p.ConditionCodeNavgation).ThenInclude(p => p.ConditionCategoryCodeNavgation)
                .Where(p => p.PositionCode == positionCode && !positionConditionCodes.Contains(p.PositionConditionCode))
                .ToList();
        }

        private static IQueryable<WfMasterRequest> IncludeDetails(IQueryable<WfMasterRequest> query)
        {
            // Paths restart at the root because each ThenInclude chain follows one branch. This
            // helper covers only the new placement and leaves the old values to IncludeOldData.
            return query
                .Include(p => p.TransferRequestNavigations).ThenInclude(p => p.NewDepartmentCodeNavigation)
                .Include(p => p.TransferRequestNavigations).ThenInclude(p => p.NewDivisionCodeNavigation)
                .Include(p => p.TransferRequestNavigations).ThenInclude(p => p.NewPositionCodeNavigation)
                .Include(p => p.TransferRequestNavigations).ThenInclude(p => p.NewSectionCodeNavigation)
                .Include(p => p.ParentRequestNavigation).ThenInclude(p => p.TransferRequestNavigations).ThenInclude(p => p.NewDepartmentCodeNavigation)
                .Include(p => p.ParentRequestNavigation).ThenInclude(p => p.TransferRequestNavigations).ThenInclude(p => p.NewDivisionCodeNavigation)
                .Include(p => p.ParentRequestNavigation).ThenInclude(p => p.TransferRequestNavigations).ThenInclude(p => p.NewPositionCodeNavigation)
                .Include(p => p.ParentRequestNavigation).ThenInclude(p => p.TransferRequestNavigations).ThenInclude(p => p.NewSectionCodeNavigation);
        }

        private static IQueryable<WfMasterRequest> IncludeOldData(IQueryable<WfMasterRequest> query)
        {
            return query
                .Include(p => p.TransferRequestNavigations).ThenInclude(p => p.OldDepartmentCodeNavigation)
                .Include(p => p.TransferRequestNavigations).ThenInclude(p => p.OldDivisionCodeNavigation)
                .Include(p => p.TransferRequestNavigations).ThenInclude(p => p.OldPositionCodeNavigation)
                .Include(p => p.TransferRequestNavigations).ThenInclude(p => p.OldSectionCodeNavigation)
                .Include(p => p.ParentRequestNavigation).ThenInclude(p => p.TransferRequestNavigations).ThenInclude(p => p.OldDepartmentCodeNavigation)
                .Include(p => p.ParentRequestNavigation).ThenInclude(p => p.TransferRequestNavigations).ThenInclude(p => p.OldDivisionCodeNavigation)
                .Include(p => p.ParentRequestNavigation).ThenInclude(p => p.TransferRequestNavigations).ThenInclude(p => p.OldPositionCodeNavigation)
                .Include(p => p.ParentRequestNavigation).ThenInclude(p => p.TransferRequestNavigations).ThenInclude(p => p.OldSectionCodeNavigation);
        }
    }
}
