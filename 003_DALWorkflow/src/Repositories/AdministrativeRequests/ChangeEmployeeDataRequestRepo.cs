/*
 * Reads and stages the list of employee data-change rows under a master request. Reads extend the
 * base master-request queries with this collection, for the request and for its parent. Add, Edit
 * and Remove work on the whole list at once, and Edit syncs it against the stored rows. Saving is
 * left to whoever saves the shared context. GetEmployeeDataType returns the lookup table of data
 * types.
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
    public class ChangeEmployeeDataRequestRepo : MasterRequestRepo, IChangeEmployeeDataRequestRepo
    {
        public ChangeEmployeeDataRequestRepo(WorkflowContext context) : base(context)
        {
        }

        /// <summary>
        /// The base search, kept to requests that carry this detail themselves or on their parent.
        /// </summary>
        public new PagingResult<WfMasterRequest> GetAll(RequestSearchModel search)
        {
            // Here the detail is a collection, so the filter tests Any() instead of null.
            return IncludeDetails(GetAll(search, p => p.ChangeEmployeeDataRequest.Any() || p.ParentRequestNavigation.ChangeEmployeeDataRequest.Any())).ToPagingResult(search.PagingRequest);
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

        public new void Add(WfMasterRequest entitie)
        {
            // Stages every row in the request's list as a new insert; nothing is saved here.
            _context.Set<ChangeEmployeeDataRequest>().AddRange(entitie.ChangeEmployeeDataRequest);
        }

        /// <summary>
        /// Syncs the stored data-change rows with the request's list: rows missing from the list
        /// are deleted, known rows are updated and new rows (code 0) are added.
        /// </summary>
        public new void Edit(WfMasterRequest entitie)
        {
            var rows = _context.Set<ChangeEmployeeDataRequest>();
            var incoming = entitie.ChangeEmployeeDataRequest.ToList();
            // The stored rows are read into a list first, so they can be removed while looping.
            // Example: stored codes 4 and 7, incoming codes 7 and 0. Row 4 is deleted, row 7 takes
            // the incoming values, and the code-0 row is added.
            foreach (var old in rows.Where(p => p.MasterRequestCode == entitie.MasterRequestCode).ToList())
            {
                var match = incoming.FirstOrDefault(p => p.ChangeEmployeeDataCode == old.ChangeEmployeeDataCode);
                if (match == null)
                    rows.Remove(old);
                else if (!ReferenceEquals(match, old))
                    _context.Entry(old).CurrentValues.SetValues(match);
            }
            foreach (var item in incoming.Where(p => p.ChangeEmployeeDataCode == 0))
            {
                // The parent code is set first, so the new row is stored under this request.
                item.MasterRequestCode = entitie.MasterRequestCode;
                // A new row that the context already tracks is not added a second time.
                if (_context.Entry(item).State == EntityState.Detached)
                    rows.Add(item);
            }
        }

        public new void Remove(WfMasterRequest entity)
        {
            // The collection must be loaded, as the reads here do it. Only the rows in the loaded
            // list are staged for deletion.
            _context.Set<ChangeEmployeeDataRequest>().RemoveRange(entity.ChangeEmployeeDataRequest);
        }

        public List<EmployeeDataType> GetEmployeeDataType()
        {
            // Loads the whole table, unfiltered.
            return _context.Set<EmployeeDataType>().ToList();
        }

        private static IQueryable<WfMasterRequest> IncludeDetails(IQueryable<WfMasterRequest> query)
        {
            return query
                .Include(p => p.ChangeEmployeeDataRequest)
                .Include(p => p.ParentRequestNavigation).ThenInclude(p => p.ChangeEmployeeDataRequest);
        }
    }
}
