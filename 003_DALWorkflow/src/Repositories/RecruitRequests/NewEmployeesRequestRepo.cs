/*
 * Reads new employee requests (WF_NewEmployeesRequest) together with their signatures and staff
 * replacement lines, and stages changes to them. WithDetails supplies the lookups that list and
 * detail reads share, and each read adds its own signature or staff includes. Edit and Remove keep
 * child rows in step with the parent: Edit replaces the staff lines, while Remove deletes
 * signatures and staff lines before the request and reopens the request that a cancel request
 * pointed at. Nothing here saves.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities.RecruitRequests;
using DAL.Workflow.IRepositories.RecruitRequests;
using DAL.Workflow.Models;
using DALTATO.ExtensionMethods;
using DALTATO.ExtensionMethods.Paging;
using Microsoft.EntityFrameworkCore;
using System.Collections.Generic;
using System.Linq;

namespace DAL.Workflow.Repositories.RecruitRequests
{
    public class NewEmployeesRequestRepo : INewEmployeesRequestRepo
    {
        private WorkflowContext _context;

        public NewEmployeesRequestRepo(WorkflowContext context)
        {
            _context = context;
        }

        /// <summary>
        /// Requests created by the searching user or by a user linked to the searched employee,
        /// newest first.
        /// </summary>
        public PagingResult<WF_NewEmployeesRequest> GetAll(RequestSearchModel search)
        {
            // Any sort set in the search is replaced by CreationDate descending before the query
            // is built.
            search.SetSortByCustomColumn("CreationDate", SortDirection.Descending);
            // This stays a query rather than a list, so it runs as a subquery inside the creator
            // filter below.
            var securityUserLst = _context.SecurityUserEmployees
                .Where(p => p.EmployeeCode == search.SrchEmployeeId).Select(p => p.SecurityUserCode);
            // The creator filter keeps requests made by users linked to the searched employee or
            // by SrchUserId. The three Dept flags select DepartmentApproval 0, 1 and 2, so with
            // all three off nothing is returned. Creation dates compare by day, so ToCreationDate
            // includes that whole day, while request dates compare as stored.
            return WithDetails()
                .Include(p => p.NewEmployeesRequestSignatureNavigationNavigation).ThenInclude(p => p.SecurityUserCodeNavigations).ThenInclude(p => p.EmployeeCodeNavigation)
                .Where(p => securityUserLst.Contains(p.CreatedBy) || p.CreatedBy == search.SrchUserId)
                .WhereIf(search.FromCreationDate.HasValue, p => p.CreationDate.Date >= search.FromCreationDate)
                .WhereIf(search.ToCreationDate.HasValue, p => p.CreationDate.Date <= search.ToCreationDate)
                .WhereIf(search.FromRequestDate.HasValue, p => p.RequestDate >= search.FromRequestDate)
                .WhereIf(search.ToRequestDate.HasValue, p => p.RequestDate <= search.ToRequestDate)
                .WhereIf(search.SrchMainType.HasValue, p => p.MainType == search.SrchMainType)
                .Where(p => (search.DeptPending && p.DepartmentApproval == 0) || (search.DeptAccepted && p.DepartmentApproval == 1) || (search.DeptRefused && p.DepartmentApproval == 2))
                .OrderByDescending(p => p.CreationDate)
                .ToPagingResult(search.PagingRequest);
        }

        /// <summary>
        /// Loads signatures and staff lines with their employees, but not the signature users,
        /// which GetDetails adds.
        /// </summary>
        public WF_NewEmployeesRequest GetById(long id)
        {
            return WithDetails()
                .Include(p => p.NewEmployeesRequestSignatureNavigationNavigation)
                .Include(p => p.StaffReplacementNavigation).ThenInclude(p => p.EmployeesCodeNavigations)
                .FirstOrDefault(p => p.NewEmployeesRequestCode == id);
        }

        public WF_NewEmployeesRequest GetDetails(long id)
        {
            return WithDetails()
                .Include(p => p.NewEmployeesRequestSignatureNavigationNavigation).ThenInclude(p => p.SecurityUserCodeNavigations)
                .Include(p => p.StaffReplacementNavigation).ThenInclude(p => p.EmployeesCodeNavigations)
                .FirstOrDefault(p => p.NewEmployeesRequestCode == id);
        }

        /// <summary>
        /// Loads staff lines only, with no lookups and no signatures.
        /// </summary>
        public WF_NewEmployeesRequest GetWithOutSigById(long id)
        {
            return _context.Set<WF_NewEmployeesRequest>().Include(p => p.StaffReplacementNavigation)
                .FirstOrDefault(p => p.NewEmployeesRequestCode == id);
        }

        /// <summary>
        /// Marks just the Closed column as modified.
        /// </summary>
        public void SetBaseRequestCanceled(long NewEmployeesRequestId)
        {
            // Only Closed is flagged, so the other columns of the loaded row are left as stored.
            var baseReq = _context.Set<WF_NewEmployeesRequest>().FirstOrDefault(p => p.NewEmployeesRequestCode == NewEmployeesRequestId);
            baseReq.Closed = true;
            _context.Entry(baseReq).Property(x => x.Closed).IsModified = true;
        }

        public void Add(WF_NewEmployeesRequest entity)
        {
            _context.Set<WF_NewEmployeesRequest>().Add(entity);
        }

        /// <summary>
        /// Copies the scalar values and replaces the staff replacement lines.
        /// </summary>
        public void Edit(WF_NewEmployeesRequest entity)
        {
            // Single throws when no request has that code. The row is loaded with its staff lines
            // so they can be removed below.
            var row = _context.Set<WF_NewEmployeesRequest>().Include(p => p.StaffReplacementNavigation)
                .Single(p => p.NewEmployeesRequestCode == entity.NewEmployeesRequestCode);
            _context.Entry(row).CurrentValues.SetValues(entity);
            // Every stored staff line is removed and the incoming lines are added, so the entity's
            // list becomes the complete new set; a null list leaves the request with none.
            _context.Set<WF_StaffReplacement>().RemoveRange(row.StaffReplacementNavigation);
            if (entity.StaffReplacementNavigation != null)
            {
                foreach (var item in entity.StaffReplacementNavigation)
                {
                    // Resetting the key to 0 makes each line insert as a new row rather than reuse
                    // a removed line's key, and the foreign key is pointed at this request.
                    item.StaffReplacementCode = 0;
                    item.NewEmployeesRequestCode = entity.NewEmployeesRequestCode;
                }
                _context.Set<WF_StaffReplacement>().AddRange(entity.StaffReplacementNavigation);
            }
        }

        /// <summary>
        /// Removes the request with its signatures and staff lines; deleting a cancel request
        /// reopens the request it canceled.
        /// </summary>
        public void Remove(WF_NewEmployeesRequest entity)
        {
            // A cancel request has MainType 1 and a CancelRequestNumber. Removing it sets Closed
            // back to false on the target, if that target still exists.
            if (entity.MainType == 1 && entity.CancelRequestNumber.HasValue)
            {
                var canceled = _context.Set<WF_NewEmployeesRequest>().FirstOrDefault(p => p.NewEmployeesRequestCode == entity.CancelRequestNumber);
                if (canceled != null)
                {
                    canceled.Closed = false;
                    _context.Entry(canceled).State = EntityState.Modified;
                }
            }
            // Children are removed before the request, so no signature or staff line is left
            // pointing at a deleted row.
            _context.Set<WF_NewEmployeesRequestSignature>().RemoveRange(_context.Set<WF_NewEmployeesRequestSignature>().Where(p => p.NewEmployeesRequestCode == entity.NewEmployeesRequestCode));
            _context.Set<WF_StaffReplacement>().RemoveRange(_context.Set<WF_StaffReplacement>().Where(p => p.NewEmployeesRequestCode == entity.NewEmployeesRequestCode));
            _context.Set<WF_NewEmployeesRequest>().Remove(entity);
        }

        /// <summary>
        /// Replaces the stored signature set with the entity's collection.
        /// </summary>
        public void SaveRequestSignatures(WF_NewEmployeesRequest entity)
        {
            // An empty collection on the entity leaves the request with no signatures.
            var data = _context.Set<WF_NewEmployeesRequestSignature>().Where(p => p.NewEmployeesRequestCode == entity.NewEmployeesRequestCode);
            _context.Set<WF_NewEmployeesRequestSignature>().RemoveRange(data);
            _context.Set<WF_NewEmployeesRequestSignature>().AddRange(entity.NewEmployeesRequestSignatureNavigationNavigation);
        }

        public bool TrackCanceledExist(long requestCode)
        {
            // True when some request names requestCode as the request it cancels.
            return _context.Set<WF_NewEmployeesRequest>().Any(x => x.CancelRequestNumber == requestCode);
        }

        public List<WF_StaffReplacement> GetStaffReplacementDetails(int NewEmployeesRequestCode)
        {
            return _context.Set<WF_StaffReplacement>().Include(p => p.EmployeesCodeNavigations)
                .Where(p => p.NewEmployeesRequestCode == NewEmployeesRequestCode).ToList();
        }

        /// <summary>
        /// Lookups shared by the list and detail reads.
        /// </summary>
        private IQueryable<WF_NewEmployeesRequest> WithDetails()
        {
            return _context.Set<WF_NewEmployeesRequest>()
                .Include(p => p.PositionCodeNavigation)
                .Include(p => p.TrackCodeNavigation)
                .Include(p => p.CreatorUserCodeNavigation)
                .Include(p => p.DepartmentApprovalStatusCodeNavigation)
                .Include(p => p.HRApprovalStatusCodeNavigation);
        }
    }
}
