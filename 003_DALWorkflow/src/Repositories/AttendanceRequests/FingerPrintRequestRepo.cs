/*
 * Data access for fingerprint requests over the WorkflowContext, keyed by FingerPrintRequestId and
 * tied to employees through EmployeeId. The search applies the same visibility and filter rules as
 * the compensation request search, and the single loads differ only in which related data they
 * include. Add, Edit, Remove, SetBaseRequestCanceled and SaveRequestSignatures only stage changes,
 * which persist when the caller saves the context.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Models;
using DALTATO.ExtensionMethods;
using DALTATO.ExtensionMethods.Paging;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using DAL.Workflow.Entities.AttendanceRequests;
using DAL.Workflow.IRepositories.AttendanceRequests;

namespace DAL.Workflow.Repositories.AttendanceRequests
{
    public class FingerPrintRequestRepo : IFingerPrintRequestRepo
    {
        /// <summary>
        /// All reads and staged writes go through this context; the caller must save it for changes
        /// to persist.
        /// </summary>
        private WorkflowContext _context;

        public FingerPrintRequestRepo(WorkflowContext context)
        {
            _context = context;
        }

        /// <summary>
        /// Requests visible to the searching user (own employees and security-user employees),
        /// filtered by the search model, newest first.
        /// </summary>
        public PagingResult<FingerPrintRequest> GetAll(RequestSearchModel search)
        {
            // Sets RecordAddDate descending as the sort on the search model before paging.
            search.SetSortByCustomColumn("RecordAddDate", DALTATO.ExtensionMethods.Paging.SortDirection.Descending);
            // The three lookups stay IQueryable and become subqueries of the main query through
            // Contains.
            var secUser = _context.SecurityUsers.Where(p => p.SecurityUserCode == search.SrchUserId).Select(p => p.EmployeeCode);
            var secUserEmployees = _context.SecurityUserEmployees.Where(p => p.SecurityUserCode == search.SrchUserId).Select(p => p.EmployeeCode);
            var secEmployees = _context.Employees.Where(p => p.GeneralTypeCode == search.SrcGeneralTypeCode).Select(p => p.EmployeeCode);
            // Each row carries its status, employee, fingerprint type and signatures. With
            // DeptPending, DeptAccepted and DeptRefused all false no row passes; each set flag
            // admits DepartmentApproval 0, 1 or 2. Creation dates compare on the date part,
            // request dates on the stored value. The visibility filter always applies: EmployeeId
            // must be the user's own employee or listed for the user in SecurityUserEmployees.
            return _context.Set<FingerPrintRequest>()
                .Include(p => p.WfRequestStatus)
                .Include(p => p.EmployeeCodeNavigation)
                .Include(p => p.FingerPrintTypeCodeNavigation)
                .Include(p => p.FingerPrintRequestSignature)
                .Where(p => (search.DeptPending && p.DepartmentApproval == 0) || (search.DeptAccepted && p.DepartmentApproval == 1) || (search.DeptRefused && p.DepartmentApproval == 2))
                .WhereIf(search.FromCreationDate.HasValue, p => p.RecordAddDate.Date >= search.FromCreationDate)
                .WhereIf(search.ToCreationDate.HasValue, p => p.RecordAddDate.Date <= search.ToCreationDate)
                .WhereIf(search.FromRequestDate.HasValue, p => p.RequestDate >= search.FromRequestDate)
                .WhereIf(search.ToRequestDate.HasValue, p => p.RequestDate <= search.ToRequestDate)
                .WhereIf(search.SrchMainType.HasValue, p => (int)p.MainType == search.SrchMainType)
                .WhereIf(search.SrchEmployeeId.HasValue, p => p.EmployeeId == search.SrchEmployeeId)
                .Where(p => secUserEmployees.Contains(p.EmployeeId) || secUser.Contains(p.EmployeeId))
                .WhereIf(!string.IsNullOrEmpty(search.SrchSection), p => p.EmployeeCodeNavigation.SectionCode == search.SrchSection)
                .WhereIf(!string.IsNullOrEmpty(search.SrchDivision), p => p.EmployeeCodeNavigation.DivisionCode == search.SrchDivision)
                .WhereIf(!string.IsNullOrEmpty(search.SrchDepartment), p => p.EmployeeCodeNavigation.DepartmentCode == search.SrchDepartment)
                .WhereIf(search.SrcGeneralTypeCode.HasValue, p => secEmployees.Contains(p.EmployeeId))
                .ToPagingResult(search.PagingRequest);
        }

        /// <summary>
        /// Loads the request with its track, signatures, status, employee, creator and fingerprint
        /// type; null when not found.
        /// </summary>
        public FingerPrintRequest GetById(long id)
        {
            return _context.Set<FingerPrintRequest>()
                .Include(p => p.TrackCodeNavigation)
                .Include(p => p.FingerPrintRequestSignature)
                .Include(p => p.WfRequestStatus)
                .Include(p => p.EmployeeCodeNavigation)
                .Include(p => p.CreatedByNavigation)
                .Include(p => p.FingerPrintTypeCodeNavigation)
                .FirstOrDefault(p => p.FingerPrintRequestId == id);
        }

        /// <summary>
        /// Same includes and filter as GetById, so both return the same graph.
        /// </summary>
        public FingerPrintRequest GetDetails(long id)
        {
            return _context.Set<FingerPrintRequest>()
                .Include(p => p.TrackCodeNavigation)
                .Include(p => p.FingerPrintRequestSignature)
                .Include(p => p.WfRequestStatus)
                .Include(p => p.EmployeeCodeNavigation)
                .Include(p => p.CreatedByNavigation)
                .Include(p => p.FingerPrintTypeCodeNavigation)
                .FirstOrDefault(p => p.FingerPrintRequestId == id);
        }

        /// <summary>
        /// No includes, so signatures and the track are not loaded.
        /// </summary>
        public FingerPrintRequest GetWithOutSigById(long id)
        {
            return _context.Set<FingerPrintRequest>().FirstOrDefault(p => p.FingerPrintRequestId == id);
        }

        /// <summary>
        /// Flags only the Closed column; nothing is written until the unit of work commits.
        /// </summary>
        public void SetBaseRequestCanceled(long requestId)
        {
            // First throws InvalidOperationException when the id is not found.
            var request = _context.Set<FingerPrintRequest>().First(p => p.FingerPrintRequestId == requestId);
            request.Closed = true;
            // Marks only Closed as changed for the next save.
            _context.Entry(request).Property(x => x.Closed).IsModified = true;
        }

        public void Add(FingerPrintRequest entity)
        {
            _context.Set<FingerPrintRequest>().Add(entity);
        }

        /// <summary>
        /// Copies the scalar values onto the tracked row; navigation collections are not copied.
        /// </summary>
        public void Edit(FingerPrintRequest entity)
        {
            // First throws when missing; SetValues copies every matching scalar property, defaults
            // included.
            var request = _context.Set<FingerPrintRequest>().First(p => p.FingerPrintRequestId == entity.FingerPrintRequestId);
            _context.Entry(request).CurrentValues.SetValues(entity);
        }

        public void Remove(FingerPrintRequest entity)
        {
            // Deletes only signatures in the entity's loaded collection, before the request row.
            _context.Set<FingerPrintRequestSignature>().RemoveRange(entity.FingerPrintRequestSignature);
            _context.Set<FingerPrintRequest>().Remove(entity);
        }

        public List<FingerPrintRequest> GetEmployeeFingerPrintRequests(int employeeId)
        {
            // All requests of the employee, whatever their status.
            return _context.Set<FingerPrintRequest>().Where(p => p.EmployeeId == employeeId).ToList();
        }

        /// <summary>
        /// Replaces the stored signature set of the request with the entity's signatures.
        /// </summary>
        public void SaveRequestSignatures(FingerPrintRequest entity)
        {
            // Stored rows of the request become Deleted and the entity's signatures Added; an
            // empty collection leaves none.
            _context.Set<FingerPrintRequestSignature>().RemoveRange(_context.Set<FingerPrintRequestSignature>().Where(p => p.FingerPrintRequestId == entity.FingerPrintRequestId));
            _context.Set<FingerPrintRequestSignature>().AddRange(entity.FingerPrintRequestSignature);
        }

        public bool TrackCanceledExist(long requestCode)
        {
            // True when any request names this id as its CancelRequestNumber.
            return _context.Set<FingerPrintRequest>().Any(p => p.CancelRequestNumber == requestCode);
        }
    }
}
