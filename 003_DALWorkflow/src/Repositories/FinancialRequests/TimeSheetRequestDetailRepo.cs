/*
 * Reads and writes the time-sheet lines of a workflow request, building on the master request
 * queries of its base class. Each read takes a base query, adds the request's time-sheet lines and
 * those of its parent request, and then takes the first match or one page. Edit merges a list of
 * lines into the stored rows of the same requests. None of the methods call SaveChanges; they only
 * stage changes on the context held by the base class.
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
    public class TimeSheetRequestDetailRepo : MasterRequestRepo, ITimeSheetRequestDetailRepo
    {
        public TimeSheetRequestDetailRepo(WorkflowContext context) : base(context)
        {
        }

        /// <summary>
        /// This hides the base GetAll with new rather than overriding it. A call through a
        /// MasterRequestRepo-typed reference runs the base version, which returns an unpaged query
        /// without the time-sheet lines.
        /// </summary>
        public new PagingResult<WfMasterRequest> GetAll(RequestSearchModel search)
        {
            // Paging comes after the includes, so every row on the page carries its detail lines.
            return IncludeDetails(base.GetAll(search)).ToPagingResult(search.PagingRequest);
        }

        public new WfMasterRequest GetById(int id)
        {
            // This builds on GetMasterRequestById rather than the base GetById, so the parent
            // request is loaded by IncludeDetails but the condition rows are not.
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

        public void Add(ICollection<TimeSheetRequestDetail> entityList)
        {
            _context.Set<TimeSheetRequestDetail>().AddRange(entityList);
        }

        /// <summary>
        /// Merges the lines by key: matching rows take the new values, the others are added, and
        /// stored lines missing from the list are removed.
        /// </summary>
        public void Edit(ICollection<TimeSheetRequestDetail> entityList)
        {
            // An empty list gives no codes and no rows, so Edit then stages nothing.
            var codes = entityList.Select(p => p.MasterRequestCode).Distinct().ToList();
            var rows = _context.Set<TimeSheetRequestDetail>().Where(p => codes.Contains(p.MasterRequestCode)).ToList();
            foreach (var item in entityList)
            {
                // The key is the pair of request code and effect type code. If the list repeats a
                // stored pair, SetValues runs once for each copy and the last item's values stand.
                var row = rows.FirstOrDefault(p => p.MasterRequestCode == item.MasterRequestCode && p.MonthlyEffectTypeCode == item.MonthlyEffectTypeCode);
                if (row == null)
                    _context.Set<TimeSheetRequestDetail>().Add(item);
                else
                    _context.Entry(row).CurrentValues.SetValues(item);
            }
            // Only requests named in the list lose lines. Example: stored (5,A) and (5,B), list
            // (5,B) and (5,C): B is updated, C is added and A is removed.
            _context.Set<TimeSheetRequestDetail>().RemoveRange(rows.Where(r => !entityList.Any(p => p.MasterRequestCode == r.MasterRequestCode && p.MonthlyEffectTypeCode == r.MonthlyEffectTypeCode)));
        }

        /// <summary>
        /// Removes only the detail lines; the navigation must be loaded, as GetById does.
        /// </summary>
        public new void Remove(WfMasterRequest entity)
        {
            _context.Set<TimeSheetRequestDetail>().RemoveRange(entity.TimeSheetRequestDetail);
        }

        public List<WfMasterRequest> GetEmployeeWfMasterRequest(int employeeId)
        {
            // Requests of every type for the employee are returned, each with its time-sheet
            // lines.
            return _context.Set<WfMasterRequest>().Include(p => p.TimeSheetRequestDetail)
                .Where(p => p.EmployeeCode == employeeId).ToList();
        }

        public List<MonthlyEffectType> GetAllMonthlyEffectType()
        {
            return _context.Set<MonthlyEffectType>().ToList();
        }

        private static IQueryable<WfMasterRequest> IncludeDetails(IQueryable<WfMasterRequest> query)
        {
            return query
                .Include(p => p.TimeSheetRequestDetail)
                .Include(p => p.ParentRequestNavigation).ThenInclude(p => p.TimeSheetRequestDetail);
        }
    }
}
