/*
 * Reads change-day-off requests and stages changes to them through the WorkflowContext passed to
 * the constructor. No method here saves, so Add, Edit, Remove, SetBaseRequestCanceled and
 * SaveRequestSignatures only change tracked state, and the caller must save the context
 * afterwards. GetAll builds one query from the search model and a visibility filter taken from the
 * security-user tables, then pages it. GetById and GetDetails load a request with its track,
 * signatures, status and employee. GetWithOutSigById loads only the bare row.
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
using DAL.Workflow.IRepositories.AttendanceRrequests;

namespace DAL.Workflow.Repositories.AttendanceRrequests
{
    public class ChangeDayOffRequestRepo : IChangeDayOffRequestRepo
    {
        private WorkflowContext _context;

        public ChangeDayOffRequestRepo(WorkflowContext context)
        {
            _context = context;
        }

        /// <summary>
        /// Requests visible to the searching user (own employees and security-user employees),
        /// filtered by the search model, newest first.
        /// </summary>
        public PagingResult<Wf_ChangeDayoffRequest> GetAll(RequestSearchModel search)
        {
            search.SetSortByCustomColumn("RecordAddDate", DALTATO.ExtensionMethods.Paging.SortDirection.Descending);
            // These three are IQueryables, not lists. They run as subqueries inside the main query
            // and are never fetched on their own. This one yields the searching user's own
            // employee code.
            var secUser = _context.SecurityUsers.Where(p => p.SecurityUserCode == search.SrchUserId).Select(p => p.EmployeeCode);
            // Employees linked to the searching user through SecurityUserEmployees.
            var secUserEmployees = _context.SecurityUserEmployees.Where(p => p.SecurityUserCode == search.SrchUserId).Select(p => p.EmployeeCode);
            // Employees of the requested general type. It is used only at the last filter, when
            // SrcGeneralTypeCode has a value.
            var secEmployees = _context.Employees.Where(p => p.GeneralTypeCode == search.SrcGeneralTypeCode).Select(p => p.EmployeeCode);
            // The department-approval filter is an OR of the three flags, so with all flags false
            // nothing is returned. For example, DeptPending alone keeps only rows with
            // DepartmentApproval 0. Creation dates are compared by their Date part, so a
            // ToCreationDate includes that whole day. Request dates are compared as full values.
            // The visibility filter keeps a request only if its employee is in one of the two
            // security-user lists, so a user with no rows in either sees nothing.
            return _context.Set<Wf_ChangeDayoffRequest>()
                .Include(p => p.WF_RequestStatus)
                .Include(p => p.Employees)
                .Include(p => p.ChangeDayoffRequestSignatureCodeNavigation).ThenInclude(s => s.SecurityUser).ThenInclude(u => u.EmployeeCodeNavigation)
                .Where(p => (search.DeptPending && p.DepartmentApproval == 0) || (search.DeptAccepted && p.DepartmentApproval == 1) || (search.DeptRefused && p.DepartmentApproval == 2))
                .WhereIf(search.FromCreationDate.HasValue, p => p.RecordAddDate.Date >= search.FromCreationDate)
                .WhereIf(search.ToCreationDate.HasValue, p => p.RecordAddDate.Date <= search.ToCreationDate)
                .WhereIf(search.FromRequestDate.HasValue, p => p.RequestDate >= search.FromRequestDate)
                .WhereIf(search.ToRequestDate.HasValue, p => p.RequestDate <= search.ToRequestDate)
                .WhereIf(search.SrchMainType.HasValue, p => (int)p.MainType == search.SrchMainType)
                .WhereIf(search.SrchEmployeeId.HasValue, p => p.EmployeeId == search.SrchEmployeeId)
                .Where(p => secUserEmployees.Contains(p.EmployeeId) || secUser.Contains(p.EmployeeId))
                .WhereIf(!string.IsNullOrEmpty(search.SrchSection), p => p.Employees.SectionCode == search.SrchSection)
                .WhereIf(!string.IsNullOrEmpty(search.SrchDivision), p => p.Employees.DivisionCode == search.SrchDivision)
                .WhereIf(!string.IsNullOrEmpty(search.SrchDepartment), p => p.Employees.DepartmentCode == search.SrchDepartment)
                .WhereIf(search.SrcGeneralTypeCode.HasValue, p => secEmployees.Contains(p.EmployeeId))
                .ToPagingResult(search.PagingRequest);
        }

        /// <summary>
        /// Returns null when no request has this id.
        /// </summary>
        public Wf_ChangeDayoffRequest GetById(long id)
        {
            return _context.Set<Wf_ChangeDayoffRequest>()
                .Include(p => p.TrackCodeNavigation)
                .Include(p => p.ChangeDayoffRequestSignatureCodeNavigation)
                .Include(p => p.WF_RequestStatus)
                .Include(p => p.Employees)
                .FirstOrDefault(p => p.ChangeDayoffRequestId == id);
        }

        /// <summary>
        /// Loads the same navigations as GetById and returns null when the id is absent.
        /// </summary>
        public Wf_ChangeDayoffRequest GetDetails(long id)
        {
            return _context.Set<Wf_ChangeDayoffRequest>()
                .Include(p => p.TrackCodeNavigation)
                .Include(p => p.ChangeDayoffRequestSignatureCodeNavigation)
                .Include(p => p.WF_RequestStatus)
                .Include(p => p.Employees)
                .FirstOrDefault(p => p.ChangeDayoffRequestId == id);
        }

        /// <summary>
        /// No Include is applied, so navigations are not loaded by this query.
        /// </summary>
        public Wf_ChangeDayoffRequest GetWithOutSigById(long id)
        {
            return _context.Set<Wf_ChangeDayoffRequest>().FirstOrDefault(p => p.ChangeDayoffRequestId == id);
        }

        /// <summary>
        /// Flags only the Closed column; nothing is written until the unit of work commits.
        /// </summary>
        public void SetBaseRequestCanceled(long requestId)
        {
            // First throws when the id is absent, so the request must exist.
            var request = _context.Set<Wf_ChangeDayoffRequest>().First(p => p.ChangeDayoffRequestId == requestId);
            request.Closed = true;
            _context.Entry(request).Property(x => x.Closed).IsModified = true;
        }

        /// <summary>
        /// Stages an insert that is written when the context is saved.
        /// </summary>
        public void Add(Wf_ChangeDayoffRequest entity)
        {
            _context.Set<Wf_ChangeDayoffRequest>().Add(entity);
        }

        /// <summary>
        /// Copies the scalar values onto the tracked row; navigation collections are not copied.
        /// </summary>
        public void Edit(Wf_ChangeDayoffRequest entity)
        {
            // The tracked row is updated, not the passed object. SetValues marks only the
            // properties whose values differ, and First throws if no row has the entity's id.
            var request = _context.Set<Wf_ChangeDayoffRequest>().First(p => p.ChangeDayoffRequestId == entity.ChangeDayoffRequestId);
            _context.Entry(request).CurrentValues.SetValues(entity);
        }

        public void Remove(Wf_ChangeDayoffRequest entity)
        {
            // The signatures go first, and only those in the entity's loaded collection. The
            // entity should come with its signatures, for example from GetById.
            _context.Set<WF_ChangeDayoffRequestSignature>().RemoveRange(entity.ChangeDayoffRequestSignatureCodeNavigation);
            _context.Set<Wf_ChangeDayoffRequest>().Remove(entity);
        }

        public List<Wf_ChangeDayoffRequest> GetEmployeeChangeDayOffRequests(int employeeId)
        {
            // The list is empty when the employee has no requests. It has no navigations loaded.
            return _context.Set<Wf_ChangeDayoffRequest>().Where(p => p.EmployeeId == employeeId).ToList();
        }

        /// <summary>
        /// Replaces the stored signature set of the request with the entity's signatures.
        /// </summary>
        public void SaveRequestSignatures(Wf_ChangeDayoffRequest entity)
        {
            // The delete covers every stored signature of the request, and the entity's collection
            // is then inserted. For example, three stored rows and an entity carrying two leave
            // two rows after saving.
            _context.Set<WF_ChangeDayoffRequestSignature>().RemoveRange(_context.Set<WF_ChangeDayoffRequestSignature>().Where(p => p.ChangeDayoffRequestId == entity.ChangeDayoffRequestId));
            _context.Set<WF_ChangeDayoffRequestSignature>().AddRange(entity.ChangeDayoffRequestSignatureCodeNavigation);
        }

        public bool TrackCanceledExist(long requestCode)
        {
            // True when some request already has this code as its CancelRequestNumber.
            // FinishRequest treats that number as the id of the request being cancelled.
            return _context.Set<Wf_ChangeDayoffRequest>().Any(p => p.CancelRequestNumber == requestCode);
        }
    }
}
