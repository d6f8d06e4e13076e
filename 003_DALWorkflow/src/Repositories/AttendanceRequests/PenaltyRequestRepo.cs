/*
 * Reads and changes penalty requests on a WorkflowContext. The paged search limits rows to
 * employees the searching user may see and applies the search model's filters. The by-id reads
 * differ in how much related data they load. Add, Edit, Remove, SetBaseRequestCanceled and
 * SaveRequestSignatures only change the context's change tracker, so the caller must save.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Models;
using DALTATO.ExtensionMethods;
using DALTATO.ExtensionMethods.Paging;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using DAL.Workflow.Entities.AdministrativeRequests;
using DAL.Workflow.IRepositories.AttendanceRequests;

namespace DAL.Workflow.Repositories.AttendanceRequests
{
    public class PenaltyRequestRepo : IPenaltyRequestRepo
    {
        private WorkflowContext _context;

        public PenaltyRequestRepo(WorkflowContext context)
        {
            _context = context;
        }

        /// <summary>
        /// Requests visible to the searching user (own employees and security-user employees),
        /// filtered by the search model, newest first.
        /// </summary>
        public PagingResult<PenaltyRequest> GetAll(RequestSearchModel search)
        {
            search.SetSortByCustomColumn("CreationDate", DALTATO.ExtensionMethods.Paging.SortDirection.Descending);
            // These three queries are not run on their own; used inside Contains they become
            // subqueries of the main query. secUser yields the user's own employee code, and
            // secUserEmployees yields the employees linked to the user.
            var secUser = _context.SecurityUsers.Where(p => p.SecurityUserCode == search.SrchUserId).Select(p => p.EmployeeCode);
            var secUserEmployees = _context.SecurityUserEmployees.Where(p => p.SecurityUserCode == search.SrchUserId).Select(p => p.EmployeeCode);
            // Only used when SrcGeneralTypeCode has a value.
            var secEmployees = _context.Employees.Where(p => p.GeneralTypeCode == search.SrcGeneralTypeCode).Select(p => p.EmployeeCode);
            // The HR filter applies only when one of its flags is set, but the department filter
            // always applies, so a search with no department flag returns no rows. A request is
            // shown when its employee is the user's own or one linked to the user. Creation dates
            // compare on .Date so the To bound covers the whole day, while the request-date bounds
            // use PenaltyDate.
            return _context.Set<PenaltyRequest>()
                .Include(p => p.DepartmentApprovalStatusNavigation)
                .Include(p => p.HRApprovalStatusNavigation)
                .Include(p => p.EmployeesCodeNavigation)
                .Include(p => p.PenaltiesListNavigation)
                .Include(p => p.WFPenaltyRequestSignature)
                .WhereIf(search.HRPending || search.HRAccepted || search.HRRefused, p => (search.HRPending && p.HRApproval == 0) || (search.HRAccepted && p.HRApproval == 1) || (search.HRRefused && p.HRApproval == 2))
                .Where(p => (search.DeptPending && p.DepartmentApproval == 0) || (search.DeptAccepted && p.DepartmentApproval == 1) || (search.DeptRefused && p.DepartmentApproval == 2))
                .WhereIf(search.FromCreationDate.HasValue, p => p.CreationDate.Date >= search.FromCreationDate)
                .WhereIf(search.ToCreationDate.HasValue, p => p.CreationDate.Date <= search.ToCreationDate)
                .WhereIf(search.FromRequestDate.HasValue, p => p.PenaltyDate >= search.FromRequestDate)
                .WhereIf(search.ToRequestDate.HasValue, p => p.PenaltyDate <= search.ToRequestDate)
                .WhereIf(search.SrchMainType.HasValue, p => (int)p.MainType == search.SrchMainType)
                .WhereIf(search.SrchEmployeeId.HasValue, p => p.EmployeeCode == search.SrchEmployeeId)
                .Where(p => secUserEmployees.Contains(p.EmployeeCode) || secUser.Contains(p.EmployeeCode))
                .WhereIf(!string.IsNullOrEmpty(search.SrchSection), p => p.EmployeesCodeNavigation.SectionCode == search.SrchSection)
                .WhereIf(!string.IsNullOrEmpty(search.SrchDivision), p => p.EmployeesCodeNavigation.DivisionCode == search.SrchDivision)
                .WhereIf(!string.IsNullOrEmpty(search.SrchDepartment), p => p.EmployeesCodeNavigation.DepartmentCode == search.SrchDepartment)
                .WhereIf(search.SrcGeneralTypeCode.HasValue, p => secEmployees.Contains(p.EmployeeCode))
                .ToPagingResult(search.PagingRequest);
        }

        /// <summary>
        /// Loads the track, signatures and lookups; returns null when the code is not found.
        /// </summary>
        public PenaltyRequest GetById(long id)
        {
            return _context.Set<PenaltyRequest>()
                .Include(p => p.TrackCodeNavigation)
                .Include(p => p.WFPenaltyRequestSignature)
                .Include(p => p.DepartmentApprovalStatusNavigation)
                .Include(p => p.HRApprovalStatusNavigation)
                .Include(p => p.EmployeesCodeNavigation)
                .Include(p => p.CreatorUserNavigation)
                .Include(p => p.PenaltiesListNavigation)
                .FirstOrDefault(p => p.PenaltyRequestCode == id);
        }

        /// <summary>
        /// Runs the same query with the same includes as GetById.
        /// </summary>
        public PenaltyRequest GetDetails(long id)
        {
            return _context.Set<PenaltyRequest>()
                .Include(p => p.TrackCodeNavigation)
                .Include(p => p.WFPenaltyRequestSignature)
                .Include(p => p.DepartmentApprovalStatusNavigation)
                .Include(p => p.HRApprovalStatusNavigation)
                .Include(p => p.EmployeesCodeNavigation)
                .Include(p => p.CreatorUserNavigation)
                .Include(p => p.PenaltiesListNavigation)
                .FirstOrDefault(p => p.PenaltyRequestCode == id);
        }

        /// <summary>
        /// Only the request row, with no related data.
        /// </summary>
        public PenaltyRequest GetWithOutSigById(long id)
        {
            return _context.Set<PenaltyRequest>().FirstOrDefault(p => p.PenaltyRequestCode == id);
        }

        /// <summary>
        /// Flags only the Closed column; nothing is written until the unit of work commits.
        /// </summary>
        public void SetBaseRequestCanceled(long requestId)
        {
            // First throws when the code is not found. Marking the one property keeps the other
            // columns out of the update.
            var request = _context.Set<PenaltyRequest>().First(p => p.PenaltyRequestCode == requestId);
            request.Closed = true;
            _context.Entry(request).Property(x => x.Closed).IsModified = true;
        }

        public void Add(PenaltyRequest entity)
        {
            _context.Set<PenaltyRequest>().Add(entity);
        }

        /// <summary>
        /// Copies the scalar values onto the tracked row; navigation collections are not copied.
        /// </summary>
        public void Edit(PenaltyRequest entity)
        {
            // First throws when the row is missing; SetValues copies from the passed object by
            // property name.
            var request = _context.Set<PenaltyRequest>().First(p => p.PenaltyRequestCode == entity.PenaltyRequestCode);
            _context.Entry(request).CurrentValues.SetValues(entity);
        }

        public void Remove(PenaltyRequest entity)
        {
            // Only signatures already loaded into the entity's WFPenaltyRequestSignature
            // collection are removed, so the entity should come from a read that includes them,
            // such as GetById.
            _context.Set<PenaltyRequestSignature>().RemoveRange(entity.WFPenaltyRequestSignature);
            _context.Set<PenaltyRequest>().Remove(entity);
        }

        public List<PenaltyRequest> GetEmployeePenaltyRequests(int employeeId)
        {
            // No related data is loaded.
            return _context.Set<PenaltyRequest>().Where(p => p.EmployeeCode == employeeId).ToList();
        }

        /// <summary>
        /// Replaces the stored signature set of the request with the entity's signatures.
        /// </summary>
        public void SaveRequestSignatures(PenaltyRequest entity)
        {
            // Marks every stored signature of the request deleted, then adds those on the entity.
            _context.Set<PenaltyRequestSignature>().RemoveRange(_context.Set<PenaltyRequestSignature>().Where(p => p.PenaltyRequestCode == entity.PenaltyRequestCode));
            _context.Set<PenaltyRequestSignature>().AddRange(entity.WFPenaltyRequestSignature);
        }

        public bool TrackCanceledExist(long requestCode)
        {
            // True when any penalty request names this code as its CancelRequestNumber.
            return _context.Set<PenaltyRequest>().Any(p => p.CancelRequestNumber == requestCode);
        }

        /// <summary>
        /// Every penalty request, unfiltered, for callers to compose.
        /// </summary>
        public IQueryable<PenaltyRequest> GetAll()
        {
            // The query runs only when the caller enumerates it.
            return _context.Set<PenaltyRequest>();
        }
    }
}
