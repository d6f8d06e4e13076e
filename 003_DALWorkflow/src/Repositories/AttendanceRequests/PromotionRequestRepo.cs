/*
 * Reads promotion requests and their child rows (salary detail lines, signatures, position
 * conditions) through an injected WorkflowContext, and stages writes to them. Queries build on the
 * context's sets and run only when they are materialized. GetAll folds security-scoped subqueries
 * and optional filters into a single query before paging. The write methods only change tracking
 * state by adding, removing, copying values or replacing child sets; no method here calls
 * SaveChanges. Edit and SaveRequestSignatures use the same pattern: mark the stored child rows
 * deleted, then add the incoming ones.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Models;
using DALTATO.ExtensionMethods;
using DALTATO.ExtensionMethods.Paging;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using DAL.Workflow.Entities.FinancialRequests;
using DAL.Workflow.IRepositories.AttendanceRequests;
using DAL.Workflow.Entities.BasicData;

namespace DAL.Workflow.Repositories.AttendanceRequests
{
    public class PromotionRequestRepo : IPromotionRequestRepo
    {
        private WorkflowContext _context;

        public PromotionRequestRepo(WorkflowContext context)
        {
            _context = context;
        }

        /// <summary>
        /// Requests visible to the searching user (own employees and security-user employees),
        /// filtered by the search model, newest first.
        /// </summary>
        public PagingResult<PromotionRequest> GetAll(RequestSearchModel search)
        {
            // The sort on the search model is set to CreationDate descending before the query is
            // built, so each page lists the newest requests first.
            search.SetSortByCustomColumn("CreationDate", DALTATO.ExtensionMethods.Paging.SortDirection.Descending);
            // These stay IQueryable rather than lists, so EF Core translates each Contains below
            // into a subquery inside the main SQL. secUser yields the searching user's own
            // employee code, and secUserEmployees yields the employees assigned to that user.
            var secUser = _context.SecurityUsers.Where(p => p.SecurityUserCode == search.SrchUserId).Select(p => p.EmployeeCode);
            var secUserEmployees = _context.SecurityUserEmployees.Where(p => p.SecurityUserCode == search.SrchUserId).Select(p => p.EmployeeCode);
            // Used only when SrcGeneralTypeCode has a value; it then keeps requests whose employee
            // belongs to that general type.
            var secEmployees = _context.Employees.Where(p => p.GeneralTypeCode == search.SrcGeneralTypeCode).Select(p => p.EmployeeCode);
            // The HR status filter applies only when some HR flag is set. The department status
            // filter is a plain Where, so at least one department flag must be true or no row
            // passes. For example, DeptPending alone keeps DepartmentApproval 0. Creation dates
            // are compared by their date part, so a ToCreationDate includes the whole of that day.
            // The visibility filter keeps only the user's own requests and those of employees
            // assigned to the user.
            return _context.Set<PromotionRequest>()
                .Include(p => p.DepartmentApprovalStatusCodeNavgation)
                .Include(p => p.HRApprovalStatusCodeNavgation)
                .Include(p => p.EmployeesCodeNavgation)
                .Include(p => p.PromotionReasonsCodeNagation)
                .Include(p => p.PromotionRequestSignatureNavigation)
                .WhereIf(search.HRPending || search.HRAccepted || search.HRRefused, p => (search.HRPending && p.HRApproval == 0) || (search.HRAccepted && p.HRApproval == 1) || (search.HRRefused && p.HRApproval == 2))
                .Where(p => (search.DeptPending && p.DepartmentApproval == 0) || (search.DeptAccepted && p.DepartmentApproval == 1) || (search.DeptRefused && p.DepartmentApproval == 2))
                .WhereIf(search.FromCreationDate.HasValue, p => p.CreationDate.Date >= search.FromCreationDate)
                .WhereIf(search.ToCreationDate.HasValue, p => p.CreationDate.Date <= search.ToCreationDate)
                .WhereIf(search.FromRequestDate.HasValue, p => p.EffectDate >= search.FromRequestDate)
                .WhereIf(search.ToRequestDate.HasValue, p => p.EffectDate <= search.ToRequestDate)
                .WhereIf(search.SrchMainType.HasValue, p => p.MainType == search.SrchMainType)
                .WhereIf(search.SrchEmployeeId.HasValue, p => p.EmployeeCode == search.SrchEmployeeId)
                .Where(p => secUserEmployees.Contains(p.EmployeeCode) || secUser.Contains(p.EmployeeCode))
                .WhereIf(!string.IsNullOrEmpty(search.SrchSection), p => p.EmployeesCodeNavgation.SectionCode == search.SrchSection)
                .WhereIf(!string.IsNullOrEmpty(search.SrchDivision), p => p.EmployeesCodeNavgation.DivisionCode == search.SrchDivision)
                .WhereIf(!string.IsNullOrEmpty(search.SrchDepartment), p => p.EmployeesCodeNavgation.DepartmentCode == search.SrchDepartment)
                .WhereIf(search.SrcGeneralTypeCode.HasValue, p => secEmployees.Contains(p.EmployeeCode))
                .ToPagingResult(search.PagingRequest);
        }

        /// <summary>
        /// Loads the request with its full navigation graph (track, signatures, details, conditions
        /// and lookups) as a tracked entity. Returns null when no request has that code.
        /// </summary>
        public PromotionRequest GetById(long id)
        {
            return _context.Set<PromotionRequest>()
                .Include(p => p.TrackCodeNavgation)
                .Include(p => p.PromotionRequestSignatureNavigation)
                .Include(p => p.DepartmentApprovalStatusCodeNavgation)
                .Include(p => p.HRApprovalStatusCodeNavgation)
                .Include(p => p.EmployeesCodeNavgation)
                .Include(p => p.CreatorUserCodeNavgation)
                .Include(p => p.PromotionReasonsCodeNagation)
                .Include(p => p.LocationCodeNavgation)
                .Include(p => p.LevelCodeNavigationCodeNavgation)
                .Include(p => p.SectionCodeNavgation)
                .Include(p => p.PositionCodeNavgation)
                .Include(p => p.PromotionRequestDetailNavigation)
                .Include(p => p.PromotionRequestConditionNangation)
                .FirstOrDefault(p => p.PromotionRequestCode == id);
        }

        /// <summary>
        /// Runs the same query and include set as GetById.
        /// </summary>
        public PromotionRequest GetDetails(long id)
        {
            return _context.Set<PromotionRequest>()
                .Include(p => p.TrackCodeNavgation)
                .Include(p => p.PromotionRequestSignatureNavigation)
                .Include(p => p.DepartmentApprovalStatusCodeNavgation)
                .Include(p => p.HRApprovalStatusCodeNavgation)
                .Include(p => p.EmployeesCodeNavgation)
                .Include(p => p.CreatorUserCodeNavgation)
                .Include(p => p.PromotionReasonsCodeNagation)
                .Include(p => p.LocationCodeNavgation)
                .Include(p => p.LevelCodeNavigationCodeNavgation)
                .Include(p => p.SectionCodeNavgation)
                .Include(p => p.PositionCodeNavgation)
                .Include(p => p.PromotionRequestDetailNavigation)
                .Include(p => p.PromotionRequestConditionNangation)
                .FirstOrDefault(p => p.PromotionRequestCode == id);
        }

        /// <summary>
        /// Loads only the request row with no navigations, so its signature and detail collections
        /// are not filled. Returns null when the code is not found.
        /// </summary>
        public PromotionRequest GetWithOutSigById(long id)
        {
            return _context.Set<PromotionRequest>().FirstOrDefault(p => p.PromotionRequestCode == id);
        }

        /// <summary>
        /// Flags only the Closed column; nothing is written until the unit of work commits.
        /// </summary>
        public void SetBaseRequestCanceled(long requestId)
        {
            // First throws InvalidOperationException when no request has this code.
            var request = _context.Set<PromotionRequest>().First(p => p.PromotionRequestCode == requestId);
            request.Closed = true;
            // Forcing IsModified puts Closed in the UPDATE even when it was already true, without
            // marking the other columns changed.
            _context.Entry(request).Property(x => x.Closed).IsModified = true;
        }

        public void Add(PromotionRequest entity)
        {
            _context.Set<PromotionRequest>().Add(entity);
        }

        /// <summary>
        /// Copies the scalar values onto the tracked row and replaces its salary lines.
        /// </summary>
        public void Edit(PromotionRequest entity)
        {
            // The existing detail lines are included so they are tracked and can be removed below.
            // First throws if the code does not exist.
            var request = _context.Set<PromotionRequest>().Include(p => p.PromotionRequestDetailNavigation).First(p => p.PromotionRequestCode == entity.PromotionRequestCode);
            // SetValues copies scalar properties matched by name onto the tracked row. Navigation
            // collections are not copied, which is why the detail lines are replaced by hand
            // below.
            _context.Entry(request).CurrentValues.SetValues(entity);
            // The detail lines are fully replaced. An empty incoming list leaves the request with
            // no lines, and a null list makes the foreach throw.
            _context.Set<PromotionRequestDetail>().RemoveRange(request.PromotionRequestDetailNavigation);
            foreach (var item in entity.PromotionRequestDetailNavigation)
            {
                // Zeroing the key lets each incoming line be inserted as a new row, instead of
                // clashing with a removed tracked line that has the same key.
                item.PromotionRequestDetailCode = 0;
                // Ties every line to the edited request, whatever parent code it carried before.
                item.PromotionRequestCode = entity.PromotionRequestCode;
            }
            _context.Set<PromotionRequestDetail>().AddRange(entity.PromotionRequestDetailNavigation);
        }

        public void Remove(PromotionRequest entity)
        {
            // Only signatures present in the entity's loaded collection are marked for deletion,
            // and this happens before the request itself.
            _context.Set<PromotionRequestSignature>().RemoveRange(entity.PromotionRequestSignatureNavigation);
            _context.Set<PromotionRequest>().Remove(entity);
        }

        public List<PromotionRequest> GetEmployeePromotionRequests(int employeeId)
        {
            // Returns tracked rows with no navigations, or an empty list when the employee has no
            // requests.
            return _context.Set<PromotionRequest>().Where(p => p.EmployeeCode == employeeId).ToList();
        }

        /// <summary>
        /// Replaces the stored signature set of the request with the entity's signatures.
        /// </summary>
        public void SaveRequestSignatures(PromotionRequest entity)
        {
            // The delete set is queried from the store, so it also covers rows the entity never
            // loaded.
            _context.Set<PromotionRequestSignature>().RemoveRange(_context.Set<PromotionRequestSignature>().Where(p => p.PromotionRequestCode == entity.PromotionRequestCode));
            _context.Set<PromotionRequestSignature>().AddRange(entity.PromotionRequestSignatureNavigation);
        }

        public bool TrackCanceledExist(long requestCode)
        {
            // True when some request names requestCode in its CancelRequestNumber, meaning a
            // request that cancels it already exists.
            return _context.Set<PromotionRequest>().Any(p => p.CancelRequestNumber == requestCode);
        }

        public List<PromotionRequestDetail> GetEmpSalaryDetails(int promotionRequestCode)
        {
            // Returns the salary lines of one request with their basis lookup, or an empty list
            // when there are none.
            return _context.Set<PromotionRequestDetail>().Include(p => p.BasisCodeNavigation).Where(p => p.PromotionRequestCode == promotionRequestCode).ToList();
        }

        /// <summary>
        /// The conditions stored on the request; a null code matches none.
        /// </summary>
        public List<PromotionRequestCondition> GetPromotionRequestConditions(int? promotionRequestCode)
        {
            // ThenInclude also loads the condition definition behind each position condition.
            return _context.Set<PromotionRequestCondition>()
                .Include(p => p.PositionConditionCodeNavgation).ThenInclude(p => p.ConditionCodeNavgation)
                .Where(p => p.PromotionRequestCode == promotionRequestCode).ToList();
        }

        /// <summary>
        /// The position's conditions among the given position-condition codes.
        /// </summary>
        public List<PositionCondition> GetPositionCondition(List<int> promotionRequestConditionLst, string positionCode)
        {
            // Contains on the list becomes an SQL IN filter. An empty list therefore returns no
            // rows, and a row must match both the position and the list.
            return _context.Set<PositionCondition>().Include(p => p.ConditionCodeNavgation)
                .Where(p => p.PositionCode == positionCode && promotionRequestConditionLst.Contains(p.PositionConditionCode)).ToList();
        }
    }
}
