/*
 * Queries air ticket requests and stages changes to them. GetAll returns a paged, filtered list
 * restricted to employees linked to the searching user. GetById and GetDetails share the includes
 * from WithDetails, and GetDetails adds the offers. Add, Edit, Remove, SetBaseRequestCanceled and
 * SaveRequestSignatures only change tracked state, so the caller must save the context. The
 * remaining methods answer single questions: an overlapping request, an existing cancel request,
 * the voucher flag, a saved ticket row and the airline due.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.AdministrativeRequests;
using DAL.Workflow.IRepositories.AdministrativeRequests;
using DAL.Workflow.Models;
using DALTATO.ExtensionMethods;
using DALTATO.ExtensionMethods.Paging;
using Microsoft.EntityFrameworkCore;
using System.Linq;

namespace DAL.Workflow.Repositories.AdministrativeRequests
{
    public class AirTicketRequestRepo : IAirTicketRequestRepo
    {
        /// <summary>
        /// Every query and staged change goes through this context; nothing in this class saves it.
        /// </summary>
        protected WorkflowContext _context;

        public AirTicketRequestRepo(WorkflowContext context)
        {
            _context = context;
        }

        /// <summary>
        /// Requests of the employees the searching user may see, newest first.
        /// </summary>
        public PagingResult<WF_AirTicketRequest> GetAll(RequestSearchModel search)
        {
            search.SetSortByCustomColumn("CreationDate", SortDirection.Desc);
            // Both stay unexecuted queries, so the Contains checks below become subqueries. The
            // user sees requests of their own employee record and of every employee linked to them
            // in SecurityUserEmployees.
            var secUser = _context.SecurityUsers.Where(p => p.SecurityUserCode == search.SrchUserId).Select(p => p.EmployeeCode);
            var secUserEmployees = _context.SecurityUserEmployees.Where(p => p.SecurityUserCode == search.SrchUserId).Select(p => p.EmployeeCode);
            // The three department flags are combined with OR: a request is kept when its
            // DepartmentApproval matches any flag that is set, and with no flag set the page is
            // empty. Request-date bounds apply to TicketFromDate, and creation-date bounds compare
            // only the date part.
            return _context.Set<WF_AirTicketRequest>()
                .Include(p => p.EmployeeCodeNavigation)
                .Include(p => p.DepartmentApprovalNavigation)
                .Include(p => p.AirTicketConditionCodeNavigation)
                .Include(p => p.GoingAirlineCodeNavigation)
                .Include(p => p.BackAirlineCodeNavigation)
                .WhereIf(search.FromCreationDate.HasValue, p => p.CreationDate.Date >= search.FromCreationDate)
                .WhereIf(search.ToCreationDate.HasValue, p => p.CreationDate.Date <= search.ToCreationDate)
                .WhereIf(search.FromRequestDate.HasValue, p => p.TicketFromDate >= search.FromRequestDate)
                .WhereIf(search.ToRequestDate.HasValue, p => p.TicketFromDate <= search.ToRequestDate)
                .WhereIf(search.SrchMainType.HasValue, p => p.MainType == search.SrchMainType)
                .Where(p => (search.DeptPending && p.DepartmentApproval == 0)
                    || (search.DeptAccepted && p.DepartmentApproval == 1)
                    || (search.DeptRefused && p.DepartmentApproval == 2))
                .WhereIf(search.SrchEmployeeId.HasValue, p => p.EmployeeCode == search.SrchEmployeeId)
                .Where(p => secUserEmployees.Contains(p.EmployeeCode) || secUser.Contains(p.EmployeeCode))
                .WhereIf(!string.IsNullOrEmpty(search.SrchSection), p => p.EmployeeCodeNavigation.SectionCode == search.SrchSection)
                .ToPagingResult(search.PagingRequest);
        }

        public WF_AirTicketRequest GetById(int id)
        {
            // Returns null for an unknown code. Signatures are loaded, but offers are not.
            return WithDetails().FirstOrDefault(p => p.AirTicketRequestCode == id);
        }

        public WF_AirTicketRequest GetDetails(int id)
        {
            // Offers and their airlines come on top of everything WithDetails loads.
            return WithDetails().Include(p => p.AirTicketOffers).ThenInclude(p => p.AirlinesCompanyCodeNavigation)
                .FirstOrDefault(p => p.AirTicketRequestCode == id);
        }

        public WF_AirTicketRequest GetWithOutSigById(int id)
        {
            // No navigation properties are included.
            return _context.Set<WF_AirTicketRequest>().FirstOrDefault(p => p.AirTicketRequestCode == id);
        }

        /// <summary>
        /// Shared include list; it returns an unexecuted query so callers can add more includes and
        /// a filter.
        /// </summary>
        private IQueryable<WF_AirTicketRequest> WithDetails()
        {
            return _context.Set<WF_AirTicketRequest>()
                .Include(p => p.EmployeeCodeNavigation)
                .Include(p => p.CreatedByNavigation)
                .Include(p => p.ModifiedByNavigation)
                .Include(p => p.TrackCodeNavigation)
                .Include(p => p.DepartmentApprovalNavigation)
                .Include(p => p.AirTicketConditionCodeNavigation)
                .Include(p => p.GoingAirlineCodeNavigation)
                .Include(p => p.BackAirlineCodeNavigation)
                .Include(p => p.AirTicketRequestSignatures);
        }

        /// <summary>
        /// Marks only the Closed column as modified.
        /// </summary>
        public void SetBaseRequestCanceled(int airTicketRequestCode)
        {
            // First throws when the code is unknown; the change is only tracked until the caller
            // saves.
            var request = _context.Set<WF_AirTicketRequest>().First(p => p.AirTicketRequestCode == airTicketRequestCode);
            request.Closed = true;
            _context.Entry(request).Property(x => x.Closed).IsModified = true;
        }

        public void Add(WF_AirTicketRequest entity)
        {
            _context.Set<WF_AirTicketRequest>().Add(entity);
        }

        /// <summary>
        /// Copies the scalar values onto the tracked row; signatures and offers are left as they are.
        /// </summary>
        public void Edit(WF_AirTicketRequest entity)
        {
            var row = _context.Set<WF_AirTicketRequest>().First(p => p.AirTicketRequestCode == entity.AirTicketRequestCode);
            // First throws when no request has the code. SetValues copies scalar properties by
            // name from the given entity onto the tracked row.
            _context.Entry(row).CurrentValues.SetValues(entity);
        }

        /// <summary>
        /// Removes the request with its signatures and offers (with their files).
        /// </summary>
        public void Remove(WF_AirTicketRequest entity)
        {
            // The code is read once and used by each query below. Offer files, offers and
            // signatures are marked deleted before the request, so all dependents go in the same
            // save as their parent. Each RemoveRange runs its query to find the rows.
            var code = entity.AirTicketRequestCode;
            _context.Set<WfAirTicketOfferFile>().RemoveRange(_context.Set<WF_AirTicketOffer>().Where(p => p.AirTicketRequestCode == code).SelectMany(p => p.WfAirTicketOfferFiles));
            _context.Set<WF_AirTicketOffer>().RemoveRange(_context.Set<WF_AirTicketOffer>().Where(p => p.AirTicketRequestCode == code));
            _context.Set<WF_AirTicketRequestSignature>().RemoveRange(_context.Set<WF_AirTicketRequestSignature>().Where(p => p.AirTicketRequestCode == code));
            _context.Set<WF_AirTicketRequest>().Remove(entity);
        }

        public void SaveRequestSignatures(WF_AirTicketRequest entity)
        {
            var signatures = _context.Set<WF_AirTicketRequestSignature>();
            // Replaces rather than merges: every stored signature of the request is marked
            // deleted, and the entity's collection is added as new rows.
            signatures.RemoveRange(signatures.Where(p => p.AirTicketRequestCode == entity.AirTicketRequestCode));
            signatures.AddRange(entity.AirTicketRequestSignatures);
        }

        public bool TrackCanceledExist(int requestCode)
        {
            // True when some request names requestCode as the request it cancels, so a cancel
            // request for it already exists.
            return _context.Set<WF_AirTicketRequest>().Any(p => p.CancelRequestNumber == requestCode);
        }

        /// <summary>
        /// True when another open, unrefused request of the employee overlaps the ticket dates.
        /// </summary>
        public bool CheckDuplicateAirTicketRequest(WF_AirTicketRequest entity)
        {
            // Two ranges overlap when each starts on or before the other ends. Example: a stored
            // trip from the 1st to the 10th and a new one from the 10th to the 15th share the 10th
            // and count as duplicates; a new one from the 11th does not. The entity's own code is
            // skipped, so an edit never matches itself, and only MainType 0 requests are compared.
            return _context.Set<WF_AirTicketRequest>().Any(p => p.EmployeeCode == entity.EmployeeCode
                && p.AirTicketRequestCode != entity.AirTicketRequestCode
                && p.MainType == 0 && p.DepartmentApproval != 2 && p.Closed != true
                && p.TicketFromDate <= entity.TicketToDate && p.TicketToDate >= entity.TicketFromDate);
        }

        public SaveAirTicket GetSaveAirTicketForEmployee(int employeeCode, int year, byte month)
        {
            // Matches on employee, PYear and Period, with month passed as Period; returns null
            // when there is no row.
            return _context.Set<SaveAirTicket>().FirstOrDefault(p => p.EmployeeCode == employeeCode && p.PYear == year && p.Period == month);
        }

        public bool CheckRequestIsVoucher(int requestCode)
        {
            // Returns false for an unknown code, because FirstOrDefault on a bool gives false.
            return _context.Set<WF_AirTicketRequest>().Where(p => p.AirTicketRequestCode == requestCode).Select(p => p.IsVoucher).FirstOrDefault();
        }

        /// <summary>
        /// Airline of the employee's air ticket due, null when none.
        /// </summary>
        public int? GetAirlineEmplyee(int employeeCode)
        {
            // Takes the first due row with no ordering, so when an employee has several rows the
            // returned airline is not fixed.
            return _context.AirTicketDues.Where(p => p.EmployeeCode == employeeCode).Select(p => p.AirlineCode).FirstOrDefault();
        }
    }
}
