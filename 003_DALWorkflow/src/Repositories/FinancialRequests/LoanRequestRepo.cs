/*
 * Reads loan requests through the shared WorkflowContext for listing, detail views and limit
 * checks, and stages their inserts, edits and deletes on that context. No method here calls
 * SaveChanges, so every change stays pending until the caller saves the context. The listing and
 * count queries build smaller IQueryable subqueries into one database query instead of running
 * them first. Those subqueries are the user's linked employees and the loan types of a category.
 * The single-request readers share one include set and differ only in how much of the signature
 * graph they add.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities.FinancialRequests;
using DAL.Workflow.IRepositories.FinancialRequests;
using DAL.Workflow.Models;
using DALTATO.ExtensionMethods;
using DALTATO.ExtensionMethods.Paging;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DAL.Workflow.Repositories.FinancialRequests
{
    public class LoanRequestRepo : ILoanRequestRepo
    {
        /// <summary>
        /// Every method works on this one context, so entities returned by the readers are tracked,
        /// and later edits to them are picked up when the context is saved.
        /// </summary>
        private WorkflowContext _context;

        public LoanRequestRepo(WorkflowContext context)
        {
            _context = context;
        }

        public PagingResult<LoanRequest> GetAll(RequestSearchModel search)
        {
            search.SetSortByCustomColumn("RecordAddDate", SortDirection.Desc);

            // Neither subquery runs here; Contains below turns both into subqueries inside the
            // single paged query.
            var secUser = _context.SecurityUsers.Where(p => p.SecurityUserCode == search.SrchUserId)
                .Select(p => p.EmployeeCode);
            var secUserEmployees = _context.SecurityUserEmployees.Where(p => p.SecurityUserCode == search.SrchUserId)
                .Select(p => p.EmployeeCode);

            return _context.Set<LoanRequest>().Include(p => p.WfRequestStatus)
                .Include(p => p.EmployeeCodeNavigation)
                .Include(p => p.CreatedByNavigation)
                .WhereIf(search.FromCreationDate.HasValue, p => p.RecordAddDate.Date >= search.FromCreationDate)
                .WhereIf(search.ToCreationDate.HasValue, p => p.RecordAddDate.Date <= search.ToCreationDate)
                .WhereIf(search.FromRequestDate.HasValue, p => p.RequestDate >= search.FromRequestDate)
                .WhereIf(search.ToRequestDate.HasValue, p => p.RequestDate <= search.ToRequestDate)
                .WhereIf(search.SrchMainType.HasValue, p => p.MainType == search.SrchMainType)
                .Where(p => (search.DeptPending && p.DepartmentApproval == 0)
                     || (search.DeptAccepted && p.DepartmentApproval == 1)
                     || (search.DeptRefused && p.DepartmentApproval == 2))
                .WhereIf(search.SrchEmployeeId.HasValue, p => p.EmployeeId == search.SrchEmployeeId)
                .Where(p => p.RecordAddBy == search.SrchUserId || secUserEmployees.Contains(p.EmployeeId) || secUser.Contains(p.EmployeeId))
                .WhereIf(!string.IsNullOrEmpty(search.SrchSection), p => p.EmployeeCodeNavigation.SectionCode == search.SrchSection)
                .ToPagingResult(search.PagingRequest);
        }

        /// <summary>
        /// Loads signatures without their users and returns null for an unknown id; GetDetails also
        /// loads each signer's user, and GetWithOutSigById loads no signatures.
        /// </summary>
        public LoanRequest GetById(long id)
        {
            return WithDetails().Include(p => p.LoanRequestSignatures).FirstOrDefault(p => p.LoanRequestId == id);
        }

        public LoanRequest GetDetails(long id)
        {
            return WithDetails().Include(p => p.LoanRequestSignatures).ThenInclude(p => p.UserCodeNavigation)
                .FirstOrDefault(p => p.LoanRequestId == id);
        }

        public LoanRequest GetWithOutSigById(long id)
        {
            return WithDetails().FirstOrDefault(p => p.LoanRequestId == id);
        }

        /// <summary>
        /// Marks just the Closed column as modified.
        /// </summary>
        public void SetBaseRequestCanceled(long loanRequestId)
        {
            // The request must exist: for an unknown id FirstOrDefault gives null and the next
            // line throws.
            var baseReq = _context.Set<LoanRequest>().FirstOrDefault(p => p.LoanRequestId == loanRequestId);
            baseReq.Closed = true;
            _context.Entry(baseReq).Property(x => x.Closed).IsModified = true;
        }

        public void Add(LoanRequest entity)
        {
            _context.Set<LoanRequest>().Add(entity);
        }

        /// <summary>
        /// Copies the scalar values and replaces the split lines; signatures are left as they are.
        /// </summary>
        public void Edit(LoanRequest entity)
        {
            // The split lines are loaded with the row so that RemoveRange below deletes every
            // stored one.
            var row = _context.Set<LoanRequest>().Include(p => p.LoanRequestSplitDetails).FirstOrDefault(p => p.LoanRequestId == entity.LoanRequestId);
            // SetValues copies only scalar properties, so this line leaves the tracked row's
            // navigation collections alone.
            _context.Entry(row).CurrentValues.SetValues(entity);
            _context.Set<LoanRequestSplitDetail>().RemoveRange(row.LoanRequestSplitDetails);
            if (entity.LoanRequestSplitDetails != null)
            {
                foreach (var item in entity.LoanRequestSplitDetails)
                {
                    // Resetting the key makes each incoming line a new row rather than one of
                    // those just removed, and the foreign key is forced to the edited request.
                    // With a null collection the request ends up with no split lines.
                    item.LoanRequestSplitDetailId = 0;
                    item.LoanRequestId = entity.LoanRequestId;
                }
                _context.Set<LoanRequestSplitDetail>().AddRange(entity.LoanRequestSplitDetails);
            }
        }

        /// <summary>
        /// The signatures must be loaded, as GetById does; split lines are removed with the request.
        /// </summary>
        public void Remove(LoanRequest entity)
        {
            _context.Set<LoanRequestSignature>().RemoveRange(entity.LoanRequestSignatures);
            // This query loads the request's split rows so they are marked deleted together with
            // the request.
            _context.Set<LoanRequestSplitDetail>().RemoveRange(_context.Set<LoanRequestSplitDetail>().Where(p => p.LoanRequestId == entity.LoanRequestId));
            _context.Set<LoanRequest>().Remove(entity);
        }

        public List<LoanRequest> GetEmployeeLoanRequests(int employeeId)
        {
            // Every request of the employee is returned with its split lines, closed and refused
            // ones included.
            return _context.Set<LoanRequest>().Include(p => p.LoanRequestSplitDetails).Where(p => p.EmployeeId == employeeId).ToList();
        }

        /// <summary>
        /// Replaces the stored signature set with the entity's collection.
        /// </summary>
        public void SaveRequestSignatures(LoanRequest entity)
        {
            // Both steps are only staged: the stored rows are deleted and the entity's rows
            // inserted when the context is saved.
            var data = _context.Set<LoanRequestSignature>().Where(p => p.LoanRequestId == entity.LoanRequestId);
            _context.Set<LoanRequestSignature>().RemoveRange(data);
            _context.Set<LoanRequestSignature>().AddRange(entity.LoanRequestSignatures);
        }

        /// <summary>
        /// Counts requests in the same calendar month and year as requestDate, so a March request
        /// only counts against other March requests of that year. Passing the request's own id
        /// keeps an edit from counting itself.
        /// </summary>
        public int GetEmployeeLoanMonthlyRequestPerMonth(int employeeId, DateTime requestDate, long? loanRequestId)
        {
            return OpenLoans(employeeId, loanRequestId, LoanCategoryType.Monthly)
                .Count(p => p.RequestDate.Year == requestDate.Year && p.RequestDate.Month == requestDate.Month);
        }

        public int GetEmployeeLoanMonthlyRequestPerYear(int employeeId, DateTime requestDate, long? loanRequestId)
        {
            return OpenLoans(employeeId, loanRequestId, LoanCategoryType.Monthly)
                .Count(p => p.RequestDate.Year == requestDate.Year);
        }

        public int GetEmployeeLoanAnnualRequestPerYear(int employeeId, DateTime requestDate, long? loanRequestId)
        {
            return OpenLoans(employeeId, loanRequestId, LoanCategoryType.Annual)
                .Count(p => p.RequestDate.Year == requestDate.Year);
        }

        /// <summary>
        /// Counts the open main loans of the current year that the employee guarantees.
        /// </summary>
        public int GetGuaranteeLoanAnnualCountPerYear(int guaranteeId)
        {
            // The year comes from the server clock, not from a request date, so the count always
            // concerns the current year.
            var year = DateTime.Now.Year;
            return _context.Set<LoanRequest>().Count(p => p.GuarantorCode == guaranteeId
                && p.MainType == 0 && !p.Closed && p.DepartmentApproval != 2
                && p.RequestDate.Year == year);
        }

        /// <summary>
        /// True when the employee guarantees another open main loan whose installments still run
        /// at requestDate.
        /// </summary>
        public bool EmployeeIsGuarantee(long? loanRequestId, int employeeId, DateTime requestDate)
        {
            // A guaranteed loan runs from its RequestDate through RequestDate plus
            // NumberOfInstallments months, both ends inclusive. A loan with 6 installments
            // requested on the 10th of a month covers requestDate up to the 10th of the sixth
            // month after it.
            return _context.Set<LoanRequest>().Any(p => p.GuarantorCode == employeeId
                && (!loanRequestId.HasValue || p.LoanRequestId != loanRequestId)
                && p.MainType == 0 && !p.Closed && p.DepartmentApproval != 2
                && p.RequestDate <= requestDate
                && p.RequestDate.AddMonths(p.NumberOfInstallments) >= requestDate);
        }

        public bool TrackCanceledExist(long requestCode)
        {
            // Matches any request whose CancelRequestNumber points to requestCode, whatever its
            // approval or closed state.
            return _context.Set<LoanRequest>().Any(x => x.CancelRequestNumber == requestCode);
        }

        /// <summary>
        /// Shared include set for the single-request readers; each caller adds its own signature
        /// includes.
        /// </summary>
        private IQueryable<LoanRequest> WithDetails()
        {
            return _context.Set<LoanRequest>().Include(p => p.EmployeeCodeNavigation)
                .Include(p => p.CreatedByNavigation)
                .Include(p => p.WfRequestStatus)
                .Include(p => p.LoanRequestSplitDetails);
        }

        /// <summary>
        /// The employee's main, open, unrefused loans of the category, other than loanRequestId.
        /// </summary>
        private IQueryable<LoanRequest> OpenLoans(int employeeId, long? loanRequestId, LoanCategoryType category)
        {
            // The category is compared as a byte with LoanCategoryCode, and the type codes stay a
            // subquery, so OpenLoans yields one query.
            var loanTypes = _context.LoanTypes.Where(t => t.LoanCategoryCode == (byte)category).Select(t => t.LoanTypeCode);
            return _context.Set<LoanRequest>().Where(p => p.EmployeeId == employeeId
                && (!loanRequestId.HasValue || p.LoanRequestId != loanRequestId)
                && p.MainType == 0 && !p.Closed && p.DepartmentApproval != 2
                && loanTypes.Contains(p.LoanTypeCode));
        }
    }
}
