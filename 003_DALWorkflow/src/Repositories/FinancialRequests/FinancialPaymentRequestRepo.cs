/*
 * Reads and stages changes for financial payment requests, each a WfMasterRequest with one
 * FinancialPaymentRequest row that points to a payment type and a cost center. Reads from the
 * MasterRequestRepo base pass through IncludeDetails, so both lookups come with the request and
 * with its parent. ValidateDuplicateRequestByType counts other requests of the same employee, type
 * and day, and the remaining methods return lookup lists. Add, Edit and Remove only stage changes
 * in the shared WorkflowContext.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.BasicData;
using DAL.Workflow.Entities.FinancialRequests;
using DAL.Workflow.IRepositories.FinancialRequests;
using DAL.Workflow.Models;
using DALTATO.ExtensionMethods.Paging;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DAL.Workflow.Repositories.FinancialRequests
{
    public class FinancialPaymentRequestRepo : MasterRequestRepo, IFinancialPaymentRequestRepo
    {
        public FinancialPaymentRequestRepo(WorkflowContext context) : base(context)
        {
        }

        public new PagingResult<WfMasterRequest> GetAll(RequestSearchModel search)
        {
            return IncludeDetails(base.GetAll(search)).ToPagingResult(search.PagingRequest);
        }

        /// <summary>
        /// Hides the base GetById with new; the includes apply only when called through this type.
        /// </summary>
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

        public void Add(FinancialPaymentRequest entity)
        {
            _context.Set<FinancialPaymentRequest>().Add(entity);
        }

        public void Edit(FinancialPaymentRequest entity)
        {
            // Expects a stored row with the same MasterRequestCode; only scalar values are copied
            // onto it.
            var row = _context.Set<FinancialPaymentRequest>().FirstOrDefault(p => p.MasterRequestCode == entity.MasterRequestCode);
            _context.Entry(row).CurrentValues.SetValues(entity);
        }

        /// <summary>
        /// Removes only the detail row; the navigation must be loaded, as GetById does.
        /// </summary>
        public new void Remove(WfMasterRequest entity)
        {
            _context.Set<FinancialPaymentRequest>().Remove(entity.FinancialPaymentRequestNavigations);
        }

        /// <summary>
        /// Counts the employee's open main requests of the type on the same day, other than
        /// masterRequestCode.
        /// </summary>
        public int ValidateDuplicateRequestByType(int? masterRequestCode, int employeeCode, DateTime? requestDate, int financialPaymentTypeCode)
        {
            // With masterRequestCode null nothing is excluded, and with requestDate null the day
            // is not compared. Dates compare by day only: a stored request at 09:00 and a new one
            // at 17:00 on the same day give a count of 1. A Canceled value of null counts as not
            // canceled, and rows with DepartmentApproval 2 are not counted.
            return _context.Set<FinancialPaymentRequest>().Count(p => p.FinancialPaymentTypeCode == financialPaymentTypeCode
                && p.MasterRequestCodeNavigation.EmployeeCode == employeeCode
                && (!masterRequestCode.HasValue || p.MasterRequestCode != masterRequestCode)
                && (!requestDate.HasValue || p.MasterRequestCodeNavigation.RequestDate.Date == requestDate.Value.Date)
                && p.MasterRequestCodeNavigation.MainType == 0
                && p.MasterRequestCodeNavigation.Canceled != true
                && p.MasterRequestCodeNavigation.DepartmentApproval != 2);
        }

        public List<MasterRequestsSignatureFile> GetPreviousMasterRequestsSignatureFiles(int materRequestCode, int? stepNumber)
        {
            // Example: stepNumber 4 returns files of signatures at steps below 4; null returns all
            // of the request's files.
            return _context.Set<MasterRequestsSignatureFile>().Include(p => p.MasterRequestsSignature)
                .Where(p => p.MasterRequestsSignature.MasterRequestCode == materRequestCode
                    && (!stepNumber.HasValue || p.MasterRequestsSignature.StepNumber < stepNumber))
                .ToList();
        }

        public List<WfCostCenter> GetCostCenterEmployee()
        {
            // Loads every cost center, with no filter by employee.
            return _context.WfCostCenters.ToList();
        }

        public List<FinancialPaymentType> GetFinancialPaymentTypeRelated()
        {
            // This and the two type lists below each return every payment type unfiltered.
            return _context.FinancialPaymentTypes.ToList();
        }

        public Foundation GetEmployeeFoundation(int employeeCode)
        {
            // This query is not run on its own; Contains below turns it into a subquery, so one
            // database call finds the foundation, and null comes back if the employee or
            // foundation is missing.
            var foundationCode = _context.Employees.Where(p => p.EmployeeCode == employeeCode).Select(p => p.FoundationCode);
            return _context.Set<Foundation>().FirstOrDefault(p => foundationCode.Contains(p.FoundationCode));
        }

        public List<FinancialPaymentType> GetFinancialPaymentTypeRelatedForHr()
        {
            return _context.FinancialPaymentTypes.ToList();
        }

        public List<FinancialPaymentType> GetFinancialPaymentType()
        {
            return _context.FinancialPaymentTypes.ToList();
        }

        private static IQueryable<WfMasterRequest> IncludeDetails(IQueryable<WfMasterRequest> query)
        {
            // FinancialPaymentRequestNavigations is included twice so both its payment type and
            // its cost center load; the parent request gets the same pair.
            return query
                .Include(p => p.FinancialPaymentRequestNavigations).ThenInclude(p => p.FinancialPaymentTypeCodeNavigation)
                .Include(p => p.FinancialPaymentRequestNavigations).ThenInclude(p => p.CostCenterCodeNavigation)
                .Include(p => p.ParentRequestNavigation).ThenInclude(p => p.FinancialPaymentRequestNavigations).ThenInclude(p => p.FinancialPaymentTypeCodeNavigation)
                .Include(p => p.ParentRequestNavigation).ThenInclude(p => p.FinancialPaymentRequestNavigations).ThenInclude(p => p.CostCenterCodeNavigation);
        }
    }
}
