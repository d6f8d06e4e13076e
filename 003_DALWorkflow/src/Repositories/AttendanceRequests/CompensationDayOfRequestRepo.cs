/*
 * Data access for compensation day-of-rest requests over the WorkflowContext: paged searches,
 * single loads with different include sets, duplicate and cancel checks, and staging of adds,
 * edits, removals and signature replacements. No method here calls SaveChanges, so each write only
 * changes the context's tracked state and reaches the database when the caller saves the same
 * context. The two signature writers delete a request's stored rows and add the supplied ones, so
 * the supplied collection becomes the whole set. Lookups with First throw when the row is missing;
 * those with FirstOrDefault return null or 0.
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
using DAL.Workflow.Entities.BasicData;

namespace DAL.Workflow.Repositories.AttendanceRequests
{
    public class CompensationDayOfRequestRepo : ICompensationDayOfRequestRepo
    {
        /// <summary>
        /// All reads and staged writes go through this context, so the caller must save this same
        /// instance for changes made here to persist.
        /// </summary>
        private WorkflowContext _context;

        public CompensationDayOfRequestRepo(WorkflowContext context)
        {
            _context = context;
        }

        /// <summary>
        /// Requests visible to the searching user (own employees and security-user employees),
        /// filtered by the search model, newest first.
        /// </summary>
        public PagingResult<CompensationRequestForADayOfRest> GetAll(RequestSearchModel search)
        {
            // Sets RecordAddDate descending as the sort on the search model before the query is
            // paged.
            search.SetSortByCustomColumn("RecordAddDate", DALTATO.ExtensionMethods.Paging.SortDirection.Descending);
            // These three lookups are not run here; they stay IQueryable and become subqueries of
            // the main query through the Contains calls.
            var secUser = _context.SecurityUsers.Where(p => p.SecurityUserCode == search.SrchUserId).Select(p => p.EmployeeCode);
            var secUserEmployees = _context.SecurityUserEmployees.Where(p => p.SecurityUserCode == search.SrchUserId).Select(p => p.EmployeeCode);
            // When SrcGeneralTypeCode is null this query is still built, but it is only used under
            // the WhereIf guard that needs a value.
            var secEmployees = _context.Employees.Where(p => p.GeneralTypeCode == search.SrcGeneralTypeCode).Select(p => p.EmployeeCode);
            // Each returned request carries its status, employee, allowance type and signatures.
            // With DeptPending, DeptAccepted and DeptRefused all false no row passes; each set
            // flag admits DepartmentApproval 0, 1 or 2. Creation dates compare on the date part,
            // so a ToCreationDate of a day keeps rows added at any hour of it, while request dates
            // compare the stored value. The visibility filter is always applied: the employee must
            // be the user's own or listed for the user in SecurityUserEmployees.
            return _context.Set<CompensationRequestForADayOfRest>()
                .Include(p => p.WfRequestStatus)
                .Include(p => p.EmployeeCodeNavigation)
                .Include(p => p.CompensationAllowanceTypeCodeNavigation)
                .Include(p => p.CompensationRequestForADayOfRestSignatures)
                .Where(p => (search.DeptPending && p.DepartmentApproval == 0) || (search.DeptAccepted && p.DepartmentApproval == 1) || (search.DeptRefused && p.DepartmentApproval == 2))
                .WhereIf(search.FromCreationDate.HasValue, p => p.RecordAddDate.Date >= search.FromCreationDate)
                .WhereIf(search.ToCreationDate.HasValue, p => p.RecordAddDate.Date <= search.ToCreationDate)
                .WhereIf(search.FromRequestDate.HasValue, p => p.RequestDate >= search.FromRequestDate)
                .WhereIf(search.ToRequestDate.HasValue, p => p.RequestDate <= search.ToRequestDate)
                .WhereIf(search.SrchMainType.HasValue, p => (int)p.MainType == search.SrchMainType)
                .WhereIf(search.SrchEmployeeId.HasValue, p => p.EmployeeCode == search.SrchEmployeeId)
                .Where(p => secUserEmployees.Contains(p.EmployeeCode) || secUser.Contains(p.EmployeeCode))
                .WhereIf(!string.IsNullOrEmpty(search.SrchSection), p => p.EmployeeCodeNavigation.SectionCode == search.SrchSection)
                .WhereIf(!string.IsNullOrEmpty(search.SrchDivision), p => p.EmployeeCodeNavigation.DivisionCode == search.SrchDivision)
                .WhereIf(!string.IsNullOrEmpty(search.SrchDepartment), p => p.EmployeeCodeNavigation.DepartmentCode == search.SrchDepartment)
                .WhereIf(search.SrcGeneralTypeCode.HasValue, p => secEmployees.Contains(p.EmployeeCode))
                .ToPagingResult(search.PagingRequest);
        }

        /// <summary>
        /// Loads the request with its track, signatures, status, employee, creator and allowance
        /// type; null when the id is not found.
        /// </summary>
        public CompensationRequestForADayOfRest GetById(long id)
        {
            return _context.Set<CompensationRequestForADayOfRest>()
                .Include(p => p.TrackCodeNavigation)
                .Include(p => p.CompensationRequestForADayOfRestSignatures)
                .Include(p => p.WfRequestStatus)
                .Include(p => p.EmployeeCodeNavigation)
                .Include(p => p.CreatedByNavigation)
                .Include(p => p.CompensationAllowanceTypeCodeNavigation)
                .FirstOrDefault(p => p.CompensationRequestForADayOfRestId == id);
        }

        /// <summary>
        /// Uses the same includes and filter as GetById, so both return the same graph.
        /// </summary>
        public CompensationRequestForADayOfRest GetDetails(long id)
        {
            return _context.Set<CompensationRequestForADayOfRest>()
                .Include(p => p.TrackCodeNavigation)
                .Include(p => p.CompensationRequestForADayOfRestSignatures)
                .Include(p => p.WfRequestStatus)
                .Include(p => p.EmployeeCodeNavigation)
                .Include(p => p.CreatedByNavigation)
                .Include(p => p.CompensationAllowanceTypeCodeNavigation)
                .FirstOrDefault(p => p.CompensationRequestForADayOfRestId == id);
        }

        /// <summary>
        /// No includes, so navigations are not loaded; callers needing signatures or the track use
        /// GetById.
        /// </summary>
        public CompensationRequestForADayOfRest GetWithOutSigById(long id)
        {
            return _context.Set<CompensationRequestForADayOfRest>().FirstOrDefault(p => p.CompensationRequestForADayOfRestId == id);
        }

        /// <summary>
        /// Flags only the Closed column; nothing is written until the unit of work commits.
        /// </summary>
        public void SetBaseRequestCanceled(long requestId)
        {
            // First throws InvalidOperationException when no request has this id.
            var request = _context.Set<CompensationRequestForADayOfRest>().First(p => p.CompensationRequestForADayOfRestId == requestId);
            request.Closed = true;
            // Marking the property modified puts Closed in the update even before change detection
            // runs.
            _context.Entry(request).Property(x => x.Closed).IsModified = true;
        }

        public void Add(CompensationRequestForADayOfRest entity)
        {
            _context.Set<CompensationRequestForADayOfRest>().Add(entity);
        }

        /// <summary>
        /// Copies the scalar values onto the tracked row; navigation collections are not copied.
        /// </summary>
        public void Edit(CompensationRequestForADayOfRest entity)
        {
            // First throws when the row is missing; SetValues then copies every matching scalar
            // property from the passed entity, including ones left at their default.
            var request = _context.Set<CompensationRequestForADayOfRest>().First(p => p.CompensationRequestForADayOfRestId == entity.CompensationRequestForADayOfRestId);
            _context.Entry(request).CurrentValues.SetValues(entity);
        }

        public void Remove(CompensationRequestForADayOfRest entity)
        {
            // Only signatures in the entity's loaded collection are deleted, so the entity must
            // come from a load that includes them, such as GetById; they are removed before the
            // request row.
            _context.Set<CompensationRequestForADayOfRestSignature>().RemoveRange(entity.CompensationRequestForADayOfRestSignatures);
            _context.Set<CompensationRequestForADayOfRest>().Remove(entity);
        }

        public List<CompensationRequestForADayOfRest> GetEmployeeCompensationDayOfRequests(int employeeId)
        {
            // Every request of the employee, whatever its status, without related data.
            return _context.Set<CompensationRequestForADayOfRest>().Where(p => p.EmployeeCode == employeeId).ToList();
        }

        /// <summary>
        /// Replaces the stored signature set of the request with the entity's signatures.
        /// </summary>
        public void SaveRequestSignatures(CompensationRequestForADayOfRest entity)
        {
            // The inner query runs when RemoveRange enumerates it, marking each stored signature
            // of the request Deleted; the entity's signatures are then marked Added. An empty
            // collection leaves the request with no signatures after the save.
            _context.Set<CompensationRequestForADayOfRestSignature>().RemoveRange(_context.Set<CompensationRequestForADayOfRestSignature>().Where(p => p.CompensationRequestForADayOfRestId == entity.CompensationRequestForADayOfRestId));
            _context.Set<CompensationRequestForADayOfRestSignature>().AddRange(entity.CompensationRequestForADayOfRestSignatures);
        }

        public bool TrackCanceledExist(long requestCode)
        {
            // True when any request names this id as its CancelRequestNumber.
            return _context.Set<CompensationRequestForADayOfRest>().Any(p => p.CancelRequestNumber == requestCode);
        }

        /// <summary>
        /// True when the employee already has a live (not refused, not closed) request for the same
        /// date.
        /// </summary>
        public bool CheckDuplicateCompensationRequestForADayOfRest(int empCode, CompensationRequestForADayOfRest entity)
        {
            // Only MainType 0 rows count, the entity's own id is excluded so a saved request does
            // not match itself, and dates match on the day alone: a request at 08:00 and one at
            // 14:00 the same day are duplicates. The employee comes from empCode, not from the
            // entity.
            return _context.Set<CompensationRequestForADayOfRest>().Any(p => p.EmployeeCode == empCode
                && p.CompensationRequestForADayOfRestId != entity.CompensationRequestForADayOfRestId
                && p.DepartmentApproval != 2 && p.Closed != true && p.MainType == 0
                && p.RequestDate.Date == entity.RequestDate.Date);
        }

        public List<CompensationAllowanceType> GetCompensationAllowanceTypeByDate(int vacationType)
        {
            // Filters allowance types by VacationType equal to the argument and loads each type's
            // factor type.
            return _context.CompensationAllowanceTypes.Include(p => p.FactorTypeCodeNavigation).Where(p => p.VacationType == vacationType).ToList();
        }

        /// <summary>
        /// Replaces the stored final signatures of the requests in the list with the given ones.
        /// </summary>
        public void SaveRequestFinalSignatures(List<CompensationRequestFinalDayRestSignature> entities)
        {
            // Distinct ids of the affected requests: entities for requests 5, 5 and 7 give [5, 7].
            // An empty list removes and adds nothing.
            var requestIds = entities.Select(p => p.CompensationRequestForADayOfRestId).Distinct().ToList();
            var finalSignatures = _context.Set<CompensationRequestFinalDayRestSignature>();
            // Every stored final signature of those requests is deleted, including ones absent
            // from the new list.
            finalSignatures.RemoveRange(finalSignatures.Where(p => requestIds.Contains(p.CompensationRequestForADayOfRestId)));
            finalSignatures.AddRange(entities);
        }

        public int GetAllowanceTypeCode(long requestId)
        {
            // 0 when no request has this id, since FirstOrDefault gives the default int.
            return _context.Set<CompensationRequestForADayOfRest>().Where(p => p.CompensationRequestForADayOfRestId == requestId).Select(p => (int)p.AllowanceType).FirstOrDefault();
        }
    }
}
