/*
 * Reads and stages changes for HR financial payment requests, where each WfMasterRequest has one
 * FinancialPaymentHrRequest header holding detail lines, one per cost center. Reads from the
 * MasterRequestRepo base go through IncludeDetails, which loads the header, its lines and each
 * line's cost center for the request and for its parent. Edit merges incoming lines into the
 * stored ones by cost center code, and Remove deletes the lines and then the header, so both need
 * the lines loaded. Changes are only staged in the shared WorkflowContext.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.BasicData;
using DAL.Workflow.Entities.FinancialRequests;
using DAL.Workflow.IRepositories.FinancialRequests;
using DAL.Workflow.Models;
using DALTATO.ExtensionMethods.Paging;
using Microsoft.EntityFrameworkCore;
using System.Collections.Generic;
using System.Linq;

namespace DAL.Workflow.Repositories.FinancialRequests
{
    public class FinancialPaymentHrRequestRepo : MasterRequestRepo, IFinancialPaymentHrRequestRepo
    {
        public FinancialPaymentHrRequestRepo(WorkflowContext context) : base(context)
        {
        }

        public new PagingResult<WfMasterRequest> GetAll(RequestSearchModel search)
        {
            return IncludeDetails(base.GetAll(search)).ToPagingResult(search.PagingRequest);
        }

        public new WfMasterRequest GetById(int id)
        {
            return IncludeDetails(GetMasterRequestById(id)).FirstOrDefault();
        }

        public new WfMasterRequest GetDetails(int id)
        {
            return IncludeDetails(base.GetDetails(id)).FirstOrDefault();
        }

        public WfMasterRequest GetWithOutSigById(int id)
        {
            return IncludeDetails(GetMasterRequestWithOutSigById(id)).FirstOrDefault();
        }

        public void Add(FinancialPaymentHrRequest entity)
        {
            _context.Set<FinancialPaymentHrRequest>().Add(entity);
        }

        /// <summary>
        /// Copies the scalar values and merges the detail lines by cost center: new ones are added,
        /// missing ones removed.
        /// </summary>
        public void Edit(FinancialPaymentHrRequest entity)
        {
            // The lines are included so the merge below can match against the stored set.
            var row = _context.Set<FinancialPaymentHrRequest>().Include(p => p.FinancialPaymentHrRequestDetails)
                .FirstOrDefault(p => p.MasterRequestCode == entity.MasterRequestCode);
            _context.Entry(row).CurrentValues.SetValues(entity);
            foreach (var item in entity.FinancialPaymentHrRequestDetails)
            {
                // Setting the key ties each line to this request even if the caller left it unset.
                item.MasterRequestCode = entity.MasterRequestCode;
                // Example: stored lines for cost centers A and B, incoming A and C; A is updated
                // in place, C is added, and B is removed below. Matching takes the first stored
                // line per cost center.
                var old = row.FinancialPaymentHrRequestDetails.FirstOrDefault(p => p.CostCenterCode == item.CostCenterCode);
                if (old == null)
                    _context.Set<FinancialPaymentHrRequestDetail>().Add(item);
                else
                    _context.Entry(old).CurrentValues.SetValues(item);
            }
            // ToList snapshots the lines to delete before RemoveRange runs, so the tracked
            // collection is not enumerated while removals change it.
            _context.Set<FinancialPaymentHrRequestDetail>().RemoveRange(row.FinancialPaymentHrRequestDetails
                .Where(r => !entity.FinancialPaymentHrRequestDetails.Any(p => p.CostCenterCode == r.CostCenterCode)).ToList());
        }

        /// <summary>
        /// Removes the detail row and its lines; the navigation must be loaded, as GetById does.
        /// </summary>
        public new void Remove(WfMasterRequest entity)
        {
            _context.Set<FinancialPaymentHrRequestDetail>().RemoveRange(entity.FinancialPaymentHrRequestNavigations.FinancialPaymentHrRequestDetails);
            _context.Set<FinancialPaymentHrRequest>().Remove(entity.FinancialPaymentHrRequestNavigations);
        }

        public List<WfMasterRequest> GetEmployeeWfMasterRequest(int employeeId)
        {
            // Loads the lines too, and keeps only requests that have an HR payment header.
            return _context.Set<WfMasterRequest>().Include(p => p.FinancialPaymentHrRequestNavigations).ThenInclude(p => p.FinancialPaymentHrRequestDetails)
                .Where(p => p.EmployeeCode == employeeId && p.FinancialPaymentHrRequestNavigations != null).ToList();
        }

        public IEnumerable<WfCostCenter> GetWFCostCenter()
        {
            // Loads every cost center, with no filter.
            return _context.WfCostCenters.ToList();
        }

        public List<MasterRequestsSignatureFile> GetPreviousMasterRequestsSignatureFiles(int materRequestCode, int? stepNumber)
        {
            // Filters the query from GetMasterRequestsSignatureFiles; with stepNumber null every
            // file of the request is returned, with 2 only files of steps below 2.
            return GetMasterRequestsSignatureFiles(materRequestCode)
                .Where(p => !stepNumber.HasValue || p.MasterRequestsSignature.StepNumber < stepNumber)
                .ToList();
        }

        /// <summary>
        /// Declared new, so it hides the base member of the same name; each file comes with its
        /// signature so StepNumber can be filtered and read.
        /// </summary>
        public new IQueryable<MasterRequestsSignatureFile> GetMasterRequestsSignatureFiles(int materRequestCode)
        {
            return _context.Set<MasterRequestsSignatureFile>().Include(p => p.MasterRequestsSignature)
                .Where(p => p.MasterRequestsSignature.MasterRequestCode == materRequestCode);
        }

        private static IQueryable<WfMasterRequest> IncludeDetails(IQueryable<WfMasterRequest> query)
        {
            // The parent's lines are loaded with their cost centers too, one level up only.
            return query
                .Include(p => p.FinancialPaymentHrRequestNavigations).ThenInclude(p => p.FinancialPaymentHrRequestDetails).ThenInclude(p => p.CostCenterCodeNavigation)
                .Include(p => p.ParentRequestNavigation).ThenInclude(p => p.FinancialPaymentHrRequestNavigations).ThenInclude(p => p.FinancialPaymentHrRequestDetails).ThenInclude(p => p.CostCenterCodeNavigation);
        }
    }
}
