/*
 * Reads and stages changes for bonus requests, each a WfMasterRequest with a BonusesRequest detail
 * row keyed by MasterRequestCode. Each read starts from a query built by the MasterRequestRepo
 * base and passes through IncludeDetails, so the bonus row and its bonus type arrive with the
 * request and with its parent request. Add, Edit and Remove only stage changes in the shared
 * WorkflowContext, and nothing here calls SaveChanges.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.FinancialRequests;
using DAL.Workflow.IRepositories.FinancialRequests;
using DAL.Workflow.Models;
using DALTATO.ExtensionMethods.Paging;
using Microsoft.EntityFrameworkCore;
using System.Collections.Generic;
using System.Linq;

namespace DAL.Workflow.Repositories.FinancialRequests
{
    public class BonusesRequestRepo : MasterRequestRepo, IBonusesRequestRepo
    {
        public BonusesRequestRepo(WorkflowContext context) : base(context)
        {
        }

        /// <summary>
        /// Declared with new, so it hides the base GetAll rather than overriding it; a caller
        /// holding a MasterRequestRepo reference gets the base version without the bonus includes.
        /// </summary>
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

        public void Add(BonusesRequest entity)
        {
            _context.Set<BonusesRequest>().Add(entity);
        }

        public void Edit(BonusesRequest entity)
        {
            // Expects a stored bonus row with the same MasterRequestCode; SetValues copies only
            // scalar values onto that tracked row, so navigations on the incoming entity are
            // ignored.
            var row = _context.Set<BonusesRequest>().FirstOrDefault(p => p.MasterRequestCode == entity.MasterRequestCode);
            _context.Entry(row).CurrentValues.SetValues(entity);
        }

        /// <summary>
        /// Removes only the detail row; the navigation must be loaded, as GetById does.
        /// </summary>
        public new void Remove(WfMasterRequest entity)
        {
            _context.Set<BonusesRequest>().Remove(entity.BonusesRequestNavigations);
        }

        public List<WfMasterRequest> GetEmployeeWfMasterRequest(int employeeId)
        {
            // The null check on the navigation keeps only master requests that have a bonus row.
            return _context.Set<WfMasterRequest>().Include(p => p.BonusesRequestNavigations)
                .Where(p => p.EmployeeCode == employeeId && p.BonusesRequestNavigations != null).ToList();
        }

        public string GetEmployeeCostCenter(int employeeId)
        {
            // Returns null when no employee has this code.
            return _context.Employees.Where(p => p.EmployeeCode == employeeId).Select(p => p.CostCenter).FirstOrDefault();
        }

        /// <summary>
        /// Files attached to the signatures of the steps before stepNumber (all steps when null).
        /// </summary>
        public List<MasterRequestsSignatureFile> GetPreviousMasterRequestsSignatureFiles(int materRequestCode, int? stepNumber)
        {
            // Example: with stepNumber 3, files of signatures at steps below 3 are returned; the
            // included signature lets callers read each file's step.
            return _context.Set<MasterRequestsSignatureFile>().Include(p => p.MasterRequestsSignature)
                .Where(p => p.MasterRequestsSignature.MasterRequestCode == materRequestCode
                    && (!stepNumber.HasValue || p.MasterRequestsSignature.StepNumber < stepNumber))
                .ToList();
        }

        private static IQueryable<WfMasterRequest> IncludeDetails(IQueryable<WfMasterRequest> query)
        {
            // The parent is loaded one level up only; the parent's own parent is not included.
            return query
                .Include(p => p.BonusesRequestNavigations).ThenInclude(p => p.BonusTypeCodeNavigation)
                .Include(p => p.ParentRequestNavigation).ThenInclude(p => p.BonusesRequestNavigations).ThenInclude(p => p.BonusTypeCodeNavigation);
        }
    }
}
