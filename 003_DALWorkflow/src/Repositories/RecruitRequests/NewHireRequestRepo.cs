/*
 * Reads and stages changes for new-hire workflow requests and their child rows through one
 * injected EF Core WorkflowContext. The read methods build LINQ queries that eager-load different
 * sets of navigations and return null when no request matches. The write methods (Add, Edit,
 * Remove, SetBaseRequestCanceled, SaveRequestSignatures) only change the context's change tracker,
 * and none of them calls SaveChanges, so the caller must save the same context afterwards. The
 * repository owns the context: Dispose disposes it and clears the field, so calls made after
 * Dispose have no context to use.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.RecruitRequests;
using DAL.Workflow.IRepositories.RecruitRequests;
using DAL.Workflow.Models;
using Microsoft.EntityFrameworkCore;
using DALTATO.ExtensionMethods;
using DALTATO.ExtensionMethods.Paging;
using System;
using System.Linq;

namespace DAL.Workflow.Repositories.RecruitRequests
{
    public class NewHireRequestRepo : INewHireRequestRepo
    {
        /// <summary>
        /// Shared by every method below; set to null by Dispose(bool).
        /// </summary>
        protected WorkflowContext _context;

        public NewHireRequestRepo(WorkflowContext context)
        {
            _context = context;
        }

        /// <summary>
        /// Perform application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes the specified disposing.
        /// </summary>
        /// <param name="disposing">if set to <c>true</c> [disposing].</param>
        protected virtual void Dispose(bool disposing)
        {
            // A false flag means the call did not come from Dispose(), so the managed context is
            // left alone.
            if (!disposing) return;
            // Together with nulling the field below, this makes a second Dispose call do nothing.
            if (_context == null) return;
            _context.Dispose();
            _context = null;
        }

        /// <summary>
        /// الحصول على طلب توظيف
        /// </summary>
        /// <param name="search">النموذج</param>
        /// <returns>النتيجة</returns>
        public PagingResult<WF_NewHireRequest> GetAll(RequestSearchModel search)
        {
            // Sorting is also fixed by the explicit OrderByDescending below, so the newest
            // requests come first either way.
            search.SetSortByCustomColumn("CreationDate", SortDirection.Descending);

            // This is only a query. It is not run on its own but becomes a subquery inside the
            // main query, giving the security-user codes linked to the searched employee.
            IQueryable<int> securityUserLst = _context.SecurityUserEmployees.
                Where(p => p.EmployeeCode == search.SrchEmployeeId).Select(p => p.SecurityUserCode).AsQueryable();
            // A request is returned only if it was created by one of those linked users or by
            // SrchUserId. Each WhereIf adds its filter only when its optional bound is set. The
            // three department flags are ORed: DeptPending plus DeptRefused keeps approvals 0 and
            // 2, and all three false returns no rows. Paging is applied last.
            var result = _context.WfNewHireRequests
                .Include(p => p.DepartmentApprovalNavigation)
                .Include(p => p.HrapprovalNavigation)
                .Where(p =>
                    securityUserLst.Contains(p.CreatedBy)
                    || p.CreatedBy == search.SrchUserId)
                .WhereIf(search.FromCreationDate.HasValue, p => p.CreationDate.Date >= search.FromCreationDate)
                .WhereIf(search.ToCreationDate.HasValue, p => p.CreationDate.Date <= search.ToCreationDate)
                .WhereIf(search.FromRequestDate.HasValue, p => p.CreationDate.Date >= search.FromRequestDate)
                .WhereIf(search.ToRequestDate.HasValue, p => p.CreationDate.Date <= search.ToRequestDate)
                .WhereIf(search.SrchMainType.HasValue, p => p.MainType == search.SrchMainType)
                .Where(p => (search.DeptPending && p.DepartmentApproval == 0) || (search.DeptAccepted && p.DepartmentApproval == 1) || (search.DeptRefused && p.DepartmentApproval == 2))
                .OrderByDescending(p => p.CreationDate)
                .ToPagingResult(search.PagingRequest);
            return result;
        }

        /// <summary>
        /// الحصول على نموذج
        /// </summary>
        /// <param name="id">النموذج</param>
        /// <returns>النتيجة</returns>
        public WF_NewHireRequest GetWithOutSigById(int id)
        {
            // Loads the bare request with no navigations, or null when the code is unknown.
            var result = _context.WfNewHireRequests
                .Where(p => p.NewHireRequestCode == id).FirstOrDefault();
            return result;
        }

        /// <summary>
        /// إلغاء طلب
        /// </summary>
        /// <param name="newHireRequestCode">رمز الطلب</param>
        public void SetBaseRequestCanceled(int newHireRequestCode)
        {
            // The loaded entity is already tracked, so the Attach and IsModified lines only make
            // sure Closed is written on the next save.
            var baseReq = _context.WfNewHireRequests.Where(p => p.NewHireRequestCode == newHireRequestCode).FirstOrDefault();
            baseReq.Closed = true;
            _context.WfNewHireRequests.Attach(baseReq);
            _context.Entry(baseReq).Property(x => x.Closed).IsModified = true;
        }

        /// <summary>
        /// الحصول على تفاصيل طلب
        /// </summary>
        /// <param name="id">الرمز</param>
        /// <returns>النتيجة</returns>
        public WF_NewHireRequest GetDetails(int id)
        {
            // Unlike GetById, this loads CreatedByNavigation but not WfEmployeesExperiences;
            // choose the method by the navigations the caller reads.
            var selectedRequest = _context.WfNewHireRequests
                .Include(p => p.WfNewHireRequestFiles)
                .Include(p => p.WfNewHireRequestSignatures)
                .Include(p => p.TrackCodeNavigation)
                .Include(p => p.DepartmentApprovalNavigation)
                .Include(p => p.CreatedByNavigation)
                .Include(p => p.ModifiedByNavigation)
                .Where(p => p.NewHireRequestCode == id).FirstOrDefault();
            return selectedRequest;
        }

        /// <summary>
        /// الحصول على طلب حسب الرمز
        /// </summary>
        /// <param name="id">رمز الطلب</param>
        /// <returns>النتيجة</returns>
        public WF_NewHireRequest GetById(int id)
        {
            // DepartmentApprovalNavigation is listed twice; the second Include adds nothing.
            var result = _context.WfNewHireRequests
                .Include(p => p.DepartmentApprovalNavigation)
                .Include(p => p.TrackCodeNavigation)
                .Include(p => p.WfNewHireRequestSignatures)
                .Include(p => p.WfEmployeesExperiences)
                .Include(p => p.WfNewHireRequestFiles)
                .Include(p => p.DepartmentApprovalNavigation)
                .Include(p => p.ModifiedByNavigation)
                .Where(p => p.NewHireRequestCode == id)
                .FirstOrDefault();
            return result;
        }

        /// <summary>
        /// اضافة طلب جديد
        /// </summary>
        /// <param name="entity">الطلب</param>
        public void Add(WF_NewHireRequest entity)
        {
            // Only begins tracking the entity; the row is inserted on the caller's next save.
            _context.WfNewHireRequests.Add(entity);
        }

        /// <summary>
        /// تعديل طلب
        /// </summary>
        /// <param name="entity">الطلب</param>
        public void Edit(WF_NewHireRequest entity)
        {
            // Single throws if no request, or more than one, has this code. The child collections
            // are loaded so that the old rows can be removed below.
            var result = _context.WfNewHireRequests
                .Include(p => p.WfSalaryDetails)
                .Include(p => p.WfNewHireRequestFiles)
                .Include(p => p.WfKeepings)
                .Include(p => p.WfNewHireRequestConditions)
                .Include(p => p.WfEmployeesExperiences)
                .Single(p => p.NewHireRequestCode == entity.NewHireRequestCode);

            // SetValues copies only scalar properties from the incoming entity onto the tracked
            // one; child collections are replaced by the remove-then-add pairs that follow.
            _context.Entry(result).CurrentValues.SetValues(entity);
            // Each child set is replaced wholesale: every stored row is deleted and every row in
            // the incoming entity is inserted, so rows the caller leaves out are lost.
            _context.WfSalaryDetails.RemoveRange(result.WfSalaryDetails);
            _context.WfSalaryDetails.AddRange(entity.WfSalaryDetails);

            _context.WfKeepings.RemoveRange(result.WfKeepings);
            _context.WfKeepings.AddRange(entity.WfKeepings);

            _context.WfNewHireRequestConditions.RemoveRange(result.WfNewHireRequestConditions);
            _context.WfNewHireRequestConditions.AddRange(entity.WfNewHireRequestConditions);
            // Stored files are removed only if there are any, and new ones are added only if the
            // incoming list is non-empty.
            if (result.WfNewHireRequestFiles != null && result.WfNewHireRequestFiles.Count > 0)
            {
                _context.WfNewHireRequestFiles.RemoveRange(result.WfNewHireRequestFiles);
            }
            if (entity.WfNewHireRequestFiles != null && entity.WfNewHireRequestFiles.Count > 0)
            {
                _context.WfNewHireRequestFiles.AddRange(entity.WfNewHireRequestFiles);
            }
            // Stored experiences are always removed, while new ones are added only when the
            // incoming list is not null.
            _context.WfEmployeesExperiences.RemoveRange(result.WfEmployeesExperiences);
            if (entity.WfEmployeesExperiences != null)
            {
                _context.WfEmployeesExperiences.AddRange(entity.WfEmployeesExperiences);
            }
        }

        /// <summary>
        /// حذف طلب وجميع بياناته
        /// </summary>
        /// <param name="id">رمز الطلب</param>
        public void Remove(int id)
        {
            // Single throws when the id does not exist. All dependent collections are loaded so
            // that they can be deleted with the request.
            var entity = _context.WfNewHireRequests
                .Include(p => p.WfSalaryDetails)
                .Include(p => p.WfNewHireRequestSignatures)
                .Include(p => p.WfNewHireRequestFiles)
                .Include(p => p.WfSalaryDetails)
                .Include(p => p.WfKeepings)
                .Include(p => p.WfNewHireRequestConditions)
                .Include(p => p.WfEmployeesExperiences)
                .Single(p => p.NewHireRequestCode == id);

            // When MainType is 1, the request named by CancelRequestNumber is reopened by clearing
            // its Closed flag, undoing what SetBaseRequestCanceled set.
            if (entity.MainType == 1)
            {
                var value1 = _context.WfNewHireRequests.SingleOrDefault(p => p.NewHireRequestCode == entity.CancelRequestNumber);
                if (value1 != null)
                {
                    value1.Closed = false;

                    // Setting the state to Modified marks every property of that request for
                    // update, not only Closed.
                    _context.Entry(value1).State = EntityState.Modified;
                }
            }

            if (entity.WfNewHireRequestConditions != null)
                _context.WfNewHireRequestConditions.RemoveRange(entity.WfNewHireRequestConditions);

            if (entity.WfKeepings != null)
                _context.WfKeepings.RemoveRange(entity.WfKeepings);

            if (entity.WfSalaryDetails != null)
                _context.WfSalaryDetails.RemoveRange(entity.WfSalaryDetails);

            // Signatures are removed without a null check, unlike the other collections.
            _context.WfNewHireRequestSignatures.RemoveRange(entity.WfNewHireRequestSignatures);

            if (entity.WfEmployeesExperiences != null)
                _context.WfEmployeesExperiences.RemoveRange(entity.WfEmployeesExperiences);

            if (entity.WfNewHireRequestFiles != null)
                _context.WfNewHireRequestFiles.RemoveRange(entity.WfNewHireRequestFiles);


            // The parent is removed after its children have been marked for deletion.
            _context.WfNewHireRequests.Remove(entity);
        }

        /// <summary>
        /// حفظ توقيعات الطلب
        /// </summary>
        /// <param name="entity">الطلب</param>
        public void SaveRequestSignatures(WF_NewHireRequest entity)
        {
            // Deferred query; RemoveRange runs it, so every stored signature of the request is
            // deleted before the incoming list is added.
            var dbSignLst = _context.WfNewHireRequestSignatures.Where(p => p.NewHireRequestCode == entity.NewHireRequestCode);
            _context.WfNewHireRequestSignatures.RemoveRange(dbSignLst);
            _context.WfNewHireRequestSignatures.AddRange(entity.WfNewHireRequestSignatures);
        }

        /// <summary>
        /// هل يوجد طلب ملغى للطلب الحالي
        /// </summary>
        /// <param name="requestCode">رمز الطلب</param>
        /// <returns>النتيجة</returns>
        public bool TrackCanceledExist(int requestCode)
        {
            // True when any request names requestCode as its CancelRequestNumber, i.e. a cancel
            // request already points at it.
            var baseReq = _context.WfNewHireRequests.Any(x => x.CancelRequestNumber == requestCode);
            return baseReq;
        }

        /// <summary>
        /// Returns the AirlineCode of the first AirTicketDues row for the employee. With no
        /// OrderBy, which row wins is unspecified when there are several, and the default value
        /// comes back when there are none.
        /// </summary>
        public int? GetAirlineEmplyee(int employeeCode)
        {
            var result = _context.AirTicketDues
                .Where(p => p.EmployeeCode == employeeCode)
                .Select(p => p.AirlineCode)
                .FirstOrDefault();
            return result;
        }
    }
}
