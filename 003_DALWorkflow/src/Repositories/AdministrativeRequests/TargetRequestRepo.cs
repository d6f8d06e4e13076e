/*
 * Reads and writes the target rows attached to master requests, of which one request can hold
 * many. Reads wrap the base MasterRequestRepo queries in IncludeDetails, which loads the targets
 * of the request and of its parent request. Add, Edit, Remove and UpdateTargetRequest stage
 * changes on the shared context without saving them. Edit reconciles the stored rows against the
 * request's list by target code, with code 0 marking a new row.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.AdministrativeRequests;
using DAL.Workflow.IRepositories.AdministrativeRequests;
using DAL.Workflow.Models;
using DALTATO.ExtensionMethods.Paging;
using Microsoft.EntityFrameworkCore;
using System.Collections.Generic;
using System.Linq;

namespace DAL.Workflow.Repositories.AdministrativeRequests
{
    public class TargetRequestRepo : MasterRequestRepo, ITargetRequestRepo
    {
        public TargetRequestRepo(WorkflowContext context) : base(context)
        {
        }

        /// <summary>
        /// The base search, kept to requests that carry this detail themselves or on their parent.
        /// </summary>
        public new PagingResult<WfMasterRequest> GetAll(RequestSearchModel search)
        {
            // Any() becomes an existence test, so a request with no target rows of its own is kept
            // only through its parent's targets.
            return IncludeDetails(GetAll(search, p => p.TargetRequestNavigations.Any() || p.ParentRequestNavigation.TargetRequestNavigations.Any())).ToPagingResult(search.PagingRequest);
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

        public new void Add(WfMasterRequest entity)
        {
            _context.Set<TargetRequest>().AddRange(entity.TargetRequestNavigations);
        }

        /// <summary>
        /// Syncs the stored target rows with the request's list: rows missing from the list
        /// are deleted, known rows are updated and new rows (code 0) are added.
        /// </summary>
        public new void Edit(WfMasterRequest entity)
        {
            var rows = _context.Set<TargetRequest>();
            var incoming = entity.TargetRequestNavigations.ToList();
            // The stored rows are read into a list first. Example: stored codes 5 and 6, incoming
            // 5 and 0. Row 6 is removed, row 5 takes the incoming values, and the code-0 item is
            // added by the next loop.
            foreach (var old in rows.Where(p => p.MasterRequestCode == entity.MasterRequestCode).ToList())
            {
                var match = incoming.FirstOrDefault(p => p.TargetRequestCode == old.TargetRequestCode);
                // When the match is the tracked row itself, its values are already in place, so no
                // copy is made.
                if (match == null)
                    rows.Remove(old);
                else if (!ReferenceEquals(match, old))
                    _context.Entry(old).CurrentValues.SetValues(match);
            }
            // Only code 0 counts as new. An incoming item with a nonzero code that matches no
            // stored row of this request is neither updated nor added.
            foreach (var item in incoming.Where(p => p.TargetRequestCode == 0))
            {
                item.MasterRequestCode = entity.MasterRequestCode;
                // The master code is set before the check. Only detached items are added, so an
                // item the context already tracks is not added a second time.
                if (_context.Entry(item).State == EntityState.Detached)
                    rows.Add(item);
            }
        }

        public new void Remove(WfMasterRequest entity)
        {
            _context.Set<TargetRequest>().RemoveRange(entity.TargetRequestNavigations);
        }

        public List<TargetAchievementStatus> GetAchievementStatus()
        {
            return _context.Set<TargetAchievementStatus>().ToList();
        }

        /// <summary>
        /// Distinct measure categories of the targets already requested for the employee.
        /// </summary>
        public List<int> GetMeasureCategoryCodesByEmployee(int employeeCode)
        {
            // Canceled != true also keeps rows whose Canceled value is null. Rows without a
            // measure category are left out.
            return _context.Set<TargetRequest>()
                .Where(p => p.MasterRequestCodeNavigation.EmployeeCode == employeeCode && p.MasterRequestCodeNavigation.Canceled != true && p.MeasureCategoryCode.HasValue)
                .Select(p => p.MeasureCategoryCode.Value).Distinct().ToList();
        }

        /// <summary>
        /// Copies the values of each given target row onto the stored row with the same code.
        /// </summary>
        public void UpdateTargetRequest(ICollection<TargetRequest> targetRequestNavigations)
        {
            var codes = targetRequestNavigations.Select(p => p.TargetRequestCode).ToList();
            // A single query fetches all the listed codes. Codes with no stored row are skipped,
            // and if a code repeats in the input, the first item with that code wins.
            var rows = _context.Set<TargetRequest>().Where(p => codes.Contains(p.TargetRequestCode)).ToList();
            foreach (var row in rows)
                _context.Entry(row).CurrentValues.SetValues(targetRequestNavigations.First(p => p.TargetRequestCode == row.TargetRequestCode));
        }

        private static IQueryable<WfMasterRequest> IncludeDetails(IQueryable<WfMasterRequest> query)
        {
            return query
                .Include(p => p.TargetRequestNavigations)
                .Include(p => p.ParentRequestNavigation).ThenInclude(p => p.TargetRequestNavigations);
        }
    }
}
