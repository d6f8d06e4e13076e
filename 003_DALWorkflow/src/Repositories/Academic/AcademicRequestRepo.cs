/*
 * Generic base of the academic request repositories: each subclass names its detail entity, and
 * every query starts from Requests, which maps detail rows to their master requests. Search adds
 * approval, date, employee, user-visibility and organization filters over that set and pages the
 * result. The single-request getters differ only in the related rows they load. Writes touch only
 * the detail set and are tracked, not saved.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities;
using DAL.Workflow.Models;
using DALTATO.ExtensionMethods;
using DALTATO.ExtensionMethods.Paging;
using Microsoft.EntityFrameworkCore;
using System;
using System.Linq;
using System.Linq.Expressions;

namespace DAL.Workflow.Repositories.Academic
{
    /// <summary>
    /// Shared body of the academic requests: a WfMasterRequest row plus one detail row keyed by
    /// MasterRequestCode. A cancel request has no detail of its own and is found through its parent.
    /// </summary>
    public abstract class AcademicRequestRepo<TDetail> where TDetail : class
    {
        protected WorkflowContext _context;

        protected AcademicRequestRepo(WorkflowContext context)
        {
            _context = context;
        }

        protected DbSet<TDetail> Details => _context.Set<TDetail>();

        /// <summary>
        /// The master requests whose own or parent's detail row is among the given details.
        /// </summary>
        protected IQueryable<WfMasterRequest> Requests(IQueryable<TDetail> details)
        {
            // The key is read by name because TDetail is generic, so every detail type needs an
            // int MasterRequestCode. Details of masters 10 and 12, plus a cancel request 25 whose
            // parent is 10, yield requests 10, 12 and 25.
            IQueryable<int> codes = details.Select(d => EF.Property<int>(d, "MasterRequestCode"));
            return _context.WfMasterRequests.Where(p => codes.Contains(p.MasterRequestCode)
                || (p.ParentRequestCode.HasValue && codes.Contains(p.ParentRequestCode.Value)));
        }

        public PagingResult<WfMasterRequest> GetAll(RequestSearchModel search)
        {
            return Search(search, Details);
        }

        protected PagingResult<WfMasterRequest> GetRequestsByDetail(RequestSearchModel search, Expression<Func<TDetail, bool>> detailFilter)
        {
            return Search(search, Details.Where(detailFilter));
        }

        private PagingResult<WfMasterRequest> Search(RequestSearchModel search, IQueryable<TDetail> details)
        {
            // The call's result isn't kept, so whatever sort it sets lives on the caller's search
            // object.
            search.SetSortByCustomColumn("CreationDate", SortDirection.Descending);
            // The three subqueries stay unexecuted. If SrchUserId is null, no user matches, so the
            // visibility filter below drops every row.
            var secUser = _context.SecurityUsers.Where(p => p.SecurityUserCode == search.SrchUserId).Select(p => p.EmployeeCode).AsQueryable();
            var secUserEmployees = _context.SecurityUserEmployees.Where(p => p.SecurityUserCode == search.SrchUserId).Select(p => (int?)p.EmployeeCode).AsQueryable();
            var secEmployees = _context.Employees.Where(p => p.GeneralTypeCode == search.SrcGeneralTypeCode).Select(p => (int?)p.EmployeeCode).AsQueryable();
            return Requests(details)
                .Include(p => p.WfRequestStatus)
                .Include(p => p.EmployeeCodeNavigation)
                .Include(p => p.CreatedByNavigation)
                .Include(p => p.ParentRequestNavigation)
                .Where(p => (search.DeptPending && p.DepartmentApproval == 0) || (search.DeptAccepted && p.DepartmentApproval == 1) || (search.DeptRefused && p.DepartmentApproval == 2))
                .WhereIf(search.FromCreationDate.HasValue, p => p.CreationDate.Date >= search.FromCreationDate)
                .WhereIf(search.ToCreationDate.HasValue, p => p.CreationDate.Date <= search.ToCreationDate)
                .WhereIf(search.FromRequestDate.HasValue, p => p.RequestDate >= search.FromRequestDate)
                .WhereIf(search.ToRequestDate.HasValue, p => p.RequestDate <= search.ToRequestDate)
                .WhereIf(search.SrchMainType.HasValue, p => p.MainType == search.SrchMainType)
                .WhereIf(search.SrchEmployeeId.HasValue, p => p.EmployeeCode == search.SrchEmployeeId)
                .Where(p => secUserEmployees.Contains(p.EmployeeCode) || secUser.Contains(p.EmployeeCode))
                .WhereIf(!string.IsNullOrEmpty(search.SrchSection), p => p.EmployeeCodeNavigation.SectionCode == search.SrchSection)
                .WhereIf(!string.IsNullOrEmpty(search.SrchDivision), p => p.EmployeeCodeNavigation.DivisionCode == search.SrchDivision)
                .WhereIf(!string.IsNullOrEmpty(search.SrchDepartment), p => p.EmployeeCodeNavigation.DepartmentCode == search.SrchDepartment)
                .WhereIf(search.SrcGeneralTypeCode.HasValue, p => secEmployees.Contains(p.EmployeeCode))
                .ToPagingResult(search.PagingRequest);
        }

        /// <summary>
        /// Returns null if the id is not a request reachable from this detail type, even when that
        /// master request exists.
        /// </summary>
        public WfMasterRequest GetById(int id)
        {
            return Requests(Details)
                .Include(p => p.WfRequestStatus)
                .Include(p => p.TrackCodeNavigation)
                .Include(p => p.EmployeeCodeNavigation)
                .Include(p => p.CreatedByNavigation)
                .Include(p => p.ParentRequestNavigation)
                .Include(p => p.WfMasterRequestsSignatures)
                .Include(p => p.WfMasterRequestsFiles)
                .FirstOrDefault(p => p.MasterRequestCode == id);
        }

        public WfMasterRequest GetDetails(int id)
        {
            return Requests(Details)
                .Include(p => p.WfRequestStatus)
                .Include(p => p.TrackCodeNavigation)
                .Include(p => p.RequestTypeCodeNavigation)
                .Include(p => p.EmployeeCodeNavigation)
                .Include(p => p.CreatedByNavigation)
                .Include(p => p.ParentRequestNavigation)
                .Include(p => p.WfMasterRequestsSignatures)
                .Include(p => p.WfMasterRequestsFiles)
                .FirstOrDefault(p => p.MasterRequestCode == id);
        }

        public WfMasterRequest GetWithOutSigById(int id)
        {
            return Requests(Details).FirstOrDefault(p => p.MasterRequestCode == id);
        }

        public void Add(TDetail entity)
        {
            Details.Add(entity);
        }

        /// <summary>
        /// Copies the scalar values of the incoming detail onto the stored row of its request.
        /// </summary>
        public void Edit(TDetail entity)
        {
            // A stored row must exist for the incoming MasterRequestCode. SetValues copies scalar
            // properties by matching name, so navigations are ignored.
            var row = Details.Find(_context.Entry(entity).Property<int>("MasterRequestCode").CurrentValue);
            _context.Entry(row).CurrentValues.SetValues(entity);
        }

        /// <summary>
        /// Removes the request's detail row; the master request itself is removed by the caller.
        /// </summary>
        public void Remove(WfMasterRequest entity)
        {
            // A request with no detail row leaves the set untouched.
            var row = Details.Find(entity.MasterRequestCode);
            if (row != null)
                Details.Remove(row);
        }
    }
}
