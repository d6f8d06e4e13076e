/*
 * Reads and writes permission requests through a shared WorkflowContext. GetAll builds one
 * composed query: it keeps only employees the searching security user may see, applies optional
 * status, date, type and organisation filters, then pages the result. The single-row lookups
 * differ only in which related entities they eager-load. The write methods only stage changes in
 * the context and none calls SaveChanges, so callers must save; Dispose releases the context the
 * repository was given.
 */
using DAL.Workflow.IRepositories.AttendanceRequests;
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.AttendanceRequests;
using DAL.Workflow.Entities.BasicData;
using DAL.Workflow.Models;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using DALTATO.ExtensionMethods;
using DALTATO.ExtensionMethods.Paging;
using DAL.Workflow.ApplicationContext;

namespace DAL.Workflow.Repositories.AttendanceRequests
{
    public class PermissionRequestRepo : IPermissionRequestRepo

    {
        /// <summary>
        /// Shared by every method and set to null on disposal, so any call after Dispose fails.
        /// </summary>
        protected WorkflowContext _context;
        public PermissionRequestRepo(WorkflowContext context)
        {
            _context = context;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes the context only when called from Dispose, and at most once: after the first
        /// call the null check returns early.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing == false)
                return;
            if (_context == null)
                return;
            _context.Dispose();
            _context = null;
        }

        public PagingResult<PermissionRequest> GetAll(RequestSearchModel search)
        {
            // Asks for newest-first ordering on AddDate before paging.
            search.SetSortByCustomColumn("AddDate", DALTATO.ExtensionMethods.Paging.SortDirection.Descending);
            // These subqueries are not run on their own; EF Core folds them into the main SQL when
            // Contains uses them below. secUser gives the user's own employee code and
            // secUserEmployees the employees assigned to that user.
            var secUser = _context.SecurityUsers.Where(p => p.SecurityUserCode == search.SrchUserId).Select(p => p.EmployeeCode).AsQueryable();
            var secUserEmployees = _context.SecurityUserEmployees.Where(p => p.SecurityUserCode == search.SrchUserId).Select(p=>p.EmployeeCode).AsQueryable();
            var secEmployees = _context.Employees.Where(p => p.GeneralTypeCode == search.SrcGeneralTypeCode).Select(p=>p.EmployeeCode).AsQueryable();
            // Department status uses a plain Where, not WhereIf, so with DeptPending, DeptAccepted
            // and DeptRefused all false no row passes. The HR and department flags match approval
            // values 0, 1 and 2 as pending, accepted and refused. A row stays only if its
            // EmployeeId is among the user's assigned employees or equals the user's own employee
            // code.
            return _context.PermissionRequests
                .Include(p=>p.WfRequestStatus)
                .Include(p=>p.EmployeeCodeNavigation)
                .Include(P=>P.TimePermissionTypeCodeNavigation)
                .Include(P=>P.MissionPlaceCodeNavigation)
                .Include(P=>P.TimePermissionsKindNavigation)
                .Include(p=>p.PermissionRequestSignatures)
                .WhereIf(search.HRPending || search.HRAccepted || search.HRRefused, p =>(search.HRPending && p.HRApproval == 0) ||(search.HRAccepted && p.HRApproval == 1) || (search.HRRefused && p.HRApproval == 2))
                .Where(p => (search.DeptPending && p.DepartmentApproval == 0) || (search.DeptAccepted && p.DepartmentApproval == 1) || (search.DeptRefused && p.DepartmentApproval == 2))
                .WhereIf(search.FromCreationDate.HasValue, p => p.AddDate.Date >= search.FromCreationDate)
                .WhereIf(search.ToCreationDate.HasValue, p => p.AddDate.Date <= search.ToCreationDate)
                .WhereIf(search.FromRequestDate.HasValue, p => p.PermissionsDate >= search.FromRequestDate)
                .WhereIf(search.ToRequestDate.HasValue, p => p.PermissionsDate <= search.ToRequestDate)
                .WhereIf(search.SrchMainType.HasValue, p => (int)p.MainType == search.SrchMainType)
                .WhereIf(search.SrchEmployeeId.HasValue, p => p.EmployeeId == search.SrchEmployeeId)
                .Where(p=> secUserEmployees.Contains(p.EmployeeId) || secUser.Contains(p.EmployeeId))
                .WhereIf(!string.IsNullOrEmpty(search.SrchSection), p => p.EmployeeCodeNavigation.SectionCode == search.SrchSection)
                .WhereIf(!string.IsNullOrEmpty(search.SrchDivision), p => p.EmployeeCodeNavigation.DivisionCode == search.SrchDivision)
                .WhereIf(!string.IsNullOrEmpty(search.SrchDepartment), p => p.EmployeeCodeNavigation.DepartmentCode == search.SrchDepartment)
                .WhereIf(search.SrcGeneralTypeCode.HasValue, p => secEmployees.Contains(p.EmployeeId))
                .ToPagingResult(search.PagingRequest);
        }

        public PermissionRequest GetWithOutSigById(long id)
        {
            // Loads only the request row, without signatures or other related entities, and
            // returns null when the id is absent.
            return _context.PermissionRequests.Where(p => p.PermissionRequestId == id).FirstOrDefault();
        }

        public void SetBaseRequestCanceled(long permissionRequestId)
        {
            // Flags only the Closed column as modified, so the next save writes that one change
            // and the row itself is kept.
            var attendanceRequest = _context.PermissionRequests.FirstOrDefault(p=>p.PermissionRequestId == permissionRequestId);
            attendanceRequest.Closed = true;
            _context.PermissionRequests.Attach(attendanceRequest);
            _context.Entry(attendanceRequest).Property(x => x.Closed).IsModified = true;

        }

        public PermissionRequest GetDetails(long id)
        {
            // Loads track info and the audit users, but not the permission type, kind or mission
            // place that GetById also loads.
            return _context.PermissionRequests
               .Include(p => p.WfRequestStatus)
                .Include(p=>p.TrackCodeNavigation)
               .Include(p => p.PermissionRequestSignatures)
               .Include(p => p.CreatedByNavigation)
               .Include(p => p.ModifiedByNavigation)
               .Include(p => p.EmployeeCodeNavigation)
               .Where(p => p.PermissionRequestId == id)
               .FirstOrDefault();
        }

        public PermissionRequest GetById(long id)
        {
            return _context.PermissionRequests
                .Include(p => p.WfRequestStatus)
                .Include(p => p.TrackCodeNavigation)
                .Include(p => p.PermissionRequestSignatures)
                .Include(p => p.CreatedByNavigation)
                .Include(p => p.ModifiedByNavigation)
                .Include(p => p.EmployeeCodeNavigation)
                .Include(p => p.TimePermissionsKindNavigation)
                .Include(p => p.TimePermissionTypeCodeNavigation)
                .Include(p => p.MissionPlaceCodeNavigation)
                .Where(p => p.PermissionRequestId == id)
                .FirstOrDefault();
        }

        public void Add(PermissionRequest entity)
        {
            _context.PermissionRequests.Add(entity);
        }

        public void Edit(PermissionRequest entity)
        {
            // Copies the incoming scalar values onto the tracked row, so only changed columns are
            // written. Navigation collections such as signatures are not copied;
            // SaveRequestSignatures handles those.
            var Request = _context.PermissionRequests.FirstOrDefault(p => p.PermissionRequestId == entity.PermissionRequestId);
            _context.Entry(Request).CurrentValues.SetValues(entity);
        }

        public void Remove(PermissionRequest entity)
        {
            // Signatures are removed before the parent, taken from the entity's loaded collection.
            // The entity must therefore come from a query that includes them, such as GetById.
            _context.PermissionRequestSignatures.RemoveRange(entity.PermissionRequestSignatures);
            _context.PermissionRequests.Remove(entity);
        }
        public List<PermissionRequest> GetEmployeePermissionRequests(int employeeId)
        {
            return _context.PermissionRequests.Where(p => p.EmployeeId == employeeId).ToList();
        }
        public void SaveRequestSignatures(PermissionRequest entity)
        {
            // Replaces the whole signature set: existing rows for the request are deleted and the
            // entity's collection is added, so any signature missing from that collection is
            // dropped.
            var PermissionRequestSignaturesRows = _context.PermissionRequestSignatures.Where(p => p.PermissionRequestId == entity.PermissionRequestId);
            _context.PermissionRequestSignatures.RemoveRange(PermissionRequestSignaturesRows);
            _context.PermissionRequestSignatures.AddRange(entity.PermissionRequestSignatures);
        }

        public PermissionRequest checkIfEmpHavePermissionsRequest(int empCode, DateTime requestDate)
        {
            // Both bounds compare .Date, so any time on requestDate's calendar day matches: a
            // request at 14:30 matches a permission at 09:00 that day. Only department-approved
            // permissions whose type has HaveOverTime count, and the first match or null is
            // returned.
            return _context.PermissionRequests.Include(p => p.TimePermissionTypeCodeNavigation)
                .Where(p=>p.TimePermissionTypeCodeNavigation.HaveOverTime)
                .Where(p => p.EmployeeId == empCode)
                .Where(p => p.DepartmentApproval == 1).Where(p => p.PermissionsDate.Date >= requestDate.Date).Where(p => p.PermissionsDate.Date <= requestDate.Date).FirstOrDefault();
        }

        public PermissionRequest CheckIfEmpHavePermissionHaveOverTime(int empCode,DateTime requestDate)
        {
            // These bounds compare full DateTime values, so only a PermissionsDate exactly equal
            // to requestDate matches; 09:00 does not match 09:00:01.
            return _context.PermissionRequests.Include(p=>p.TimePermissionTypeCodeNavigation)
                .Where(p=>p.TimePermissionTypeCodeNavigation.HaveOverTime)
                .Where(p=>p.EmployeeId == empCode)
                .Where(p=>p.DepartmentApproval == 1)
                .Where(p=>p.PermissionsDate >= requestDate )
                .Where(p=>p.PermissionsDate <= requestDate ).FirstOrDefault();
        }

        public bool TrackCanceledExist(long requestCode)
        {
            // True when any request already names requestCode as its CancelRequestNumber.
            return _context.PermissionRequests.Any(x=>x.CancelRequestNumber== requestCode);
        }
    }
}
