/*
 * Stand-alone repository for resignation requests, which keep their own signature rows instead of
 * going through MasterRequestRepo. GetAll pages a filtered search limited to employees the
 * searching user may see. GetById, GetDetails and GetWithOutSigById load the request with more or
 * fewer navigations, and Remove depends on the signatures that the first two load. The Check
 * methods share OtherOpenRequests, which holds the employee's other saved, unrefused and unclosed
 * requests, to spot duplicates, pending requests and an approval this month. Writes are only
 * staged on the context.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities.AdministrativeRequests;
using DAL.Workflow.IRepositories.AdministrativeRequests;
using DAL.Workflow.Models;
using DALTATO.ExtensionMethods;
using DALTATO.ExtensionMethods.Paging;
using Microsoft.EntityFrameworkCore;
using System;
using System.Linq;

namespace DAL.Workflow.Repositories.AdministrativeRequests
{
    public class ResignationRequestRepo : IResignationRequestRepo
    {
        protected WorkflowContext _context;

        public ResignationRequestRepo(WorkflowContext context)
        {
            _context = context;
        }

        /// <summary>
        /// Requests of the employees the searching user may see, newest first.
        /// </summary>
        public PagingResult<ResignationRequest> GetAll(RequestSearchModel search)
        {
            // The newest-first sort is written into the caller's own search model before paging
            // reads it.
            search.SetSortByCustomColumn("CreationDate", SortDirection.Desc);
            // The first query gives the user's own employee code and the second gives the
            // employees linked to the user. Both stay queries and end up as subqueries, so a user
            // sees their own requests plus those of their linked employees.
            var secUser = _context.SecurityUsers.Where(p => p.SecurityUserCode == search.SrchUserId).Select(p => p.EmployeeCode);
            var secUserEmployees = _context.SecurityUserEmployees.Where(p => p.SecurityUserCode == search.SrchUserId).Select(p => p.EmployeeCode);
            // Each WhereIf adds its filter only when the value is given. The three department
            // flags are ORed: with none set, no request matches, and with all three set, requests
            // with DepartmentApproval 0, 1 or 2 are kept.
            return _context.Set<ResignationRequest>()
                .Include(p => p.EmployeesCodeNavigation)
                .Include(p => p.DepartmentApprovalStatusNavigation)
                .Include(p => p.ResignationReasonCodeNavigation)
                .WhereIf(search.FromCreationDate.HasValue, p => p.CreationDate.Date >= search.FromCreationDate)
                .WhereIf(search.ToCreationDate.HasValue, p => p.CreationDate.Date <= search.ToCreationDate)
                .WhereIf(search.FromRequestDate.HasValue, p => p.ResignationDate >= search.FromRequestDate)
                .WhereIf(search.ToRequestDate.HasValue, p => p.ResignationDate <= search.ToRequestDate)
                .WhereIf(search.SrchMainType.HasValue, p => p.MainType == search.SrchMainType)
                .Where(p => (search.DeptPending && p.DepartmentApproval == 0)
                    || (search.DeptAccepted && p.DepartmentApproval == 1)
                    || (search.DeptRefused && p.DepartmentApproval == 2))
                .WhereIf(search.SrchEmployeeId.HasValue, p => p.EmployeeCode == search.SrchEmployeeId)
                .Where(p => secUserEmployees.Contains(p.EmployeeCode) || secUser.Contains(p.EmployeeCode))
                .WhereIf(!string.IsNullOrEmpty(search.SrchSection), p => p.EmployeesCodeNavigation.SectionCode == search.SrchSection)
                .ToPagingResult(search.PagingRequest);
        }

        public ResignationRequest GetById(int id)
        {
            return _context.Set<ResignationRequest>()
                .Include(p => p.EmployeesCodeNavigation)
                .Include(p => p.CreatorUserNavigation)
                .Include(p => p.TrackCodeNavigation)
                .Include(p => p.DepartmentApprovalStatusNavigation)
                .Include(p => p.ResignationReasonCodeNavigation)
                .Include(p => p.ResignationRequestSignatures)
                .FirstOrDefault(p => p.ResignationRequestCode == id);
        }

        /// <summary>
        /// Differs from GetById only in also loading HRApprovalStatusNavigation.
        /// </summary>
        public ResignationRequest GetDetails(int id)
        {
            return _context.Set<ResignationRequest>()
                .Include(p => p.EmployeesCodeNavigation)
                .Include(p => p.CreatorUserNavigation)
                .Include(p => p.TrackCodeNavigation)
                .Include(p => p.DepartmentApprovalStatusNavigation)
                .Include(p => p.HRApprovalStatusNavigation)
                .Include(p => p.ResignationReasonCodeNavigation)
                .Include(p => p.ResignationRequestSignatures)
                .FirstOrDefault(p => p.ResignationRequestCode == id);
        }

        /// <summary>
        /// Loads no navigations, so the result is not suited to Remove, which needs
        /// ResignationRequestSignatures.
        /// </summary>
        public ResignationRequest GetWithOutSigById(int id)
        {
            return _context.Set<ResignationRequest>().FirstOrDefault(p => p.ResignationRequestCode == id);
        }

        /// <summary>
        /// Marks only the Closed column as modified.
        /// </summary>
        public void SetBaseRequestCanceled(int resignationRequestCode)
        {
            // First throws InvalidOperationException for an unknown code instead of returning
            // null.
            var request = _context.Set<ResignationRequest>().First(p => p.ResignationRequestCode == resignationRequestCode);
            request.Closed = true;
            _context.Entry(request).Property(x => x.Closed).IsModified = true;
        }

        public void Add(ResignationRequest entity)
        {
            _context.Set<ResignationRequest>().Add(entity);
        }

        /// <summary>
        /// Copies the scalar values onto the tracked row; signatures are left as they are.
        /// </summary>
        public void Edit(ResignationRequest entity)
        {
            var row = _context.Set<ResignationRequest>().First(p => p.ResignationRequestCode == entity.ResignationRequestCode);
            _context.Entry(row).CurrentValues.SetValues(entity);
        }

        /// <summary>
        /// Removes the request with its signatures; they must be loaded, as GetById does.
        /// </summary>
        public void Remove(ResignationRequest entity)
        {
            // Both deletions are only staged; the signature rows and the request go together when
            // the context is saved.
            _context.Set<ResignationRequestSignature>().RemoveRange(entity.ResignationRequestSignatures);
            _context.Set<ResignationRequest>().Remove(entity);
        }

        public void SaveRequestSignatures(ResignationRequest entity)
        {
            var signatures = _context.Set<ResignationRequestSignature>();
            // Every stored signature of the request is removed and the entity's collection is
            // added in their place. The collection must therefore hold the full set; an empty one
            // leaves the request with no signatures.
            signatures.RemoveRange(signatures.Where(p => p.ResignationRequestCode == entity.ResignationRequestCode));
            signatures.AddRange(entity.ResignationRequestSignatures);
        }

        public bool TrackCanceledExist(int requestCode)
        {
            // True when some request names this code as the one it cancels.
            return _context.Set<ResignationRequest>().Any(p => p.CancelRequestNumber == requestCode);
        }

        /// <summary>
        /// Open, unrefused requests of the employee on the same resignation date, other than this one.
        /// </summary>
        public int CheckDuplicateResignationRequest(ResignationRequest entity)
        {
            // Only the date part is compared, so two requests on the same day at different times
            // count as duplicates.
            return OtherOpenRequests(entity).Count(p => p.ResignationDate.Date == entity.ResignationDate.Date);
        }

        public int CheckHavePendeningReqest(ResignationRequest entity)
        {
            return OtherOpenRequests(entity).Count(p => p.DepartmentApproval == 0);
        }

        /// <summary>
        /// True when the employee already has an approved, open request created this month.
        /// </summary>
        public bool CheckLastRequestInCurrentMonth(ResignationRequest entity)
        {
            // Midnight on the first of the current month by the server's local clock. CreationDate
            // is compared with its time included.
            var monthStart = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
            return OtherOpenRequests(entity).Any(p => p.DepartmentApproval == 1 && p.CreationDate >= monthStart);
        }

        private IQueryable<ResignationRequest> OtherOpenRequests(ResignationRequest entity)
        {
            // Excluding the entity's own code lets these checks run while an existing request is
            // being edited. Closed != true also counts rows with a null Closed as open.
            // DepartmentApproval 2 is the refused state, as in GetAll's flags.
            return _context.Set<ResignationRequest>().Where(p => p.EmployeeCode == entity.EmployeeCode
                && p.ResignationRequestCode != entity.ResignationRequestCode
                && p.MainType == (byte)RequestSubmitType.Save && p.DepartmentApproval != 2 && p.Closed != true);
        }
    }
}
