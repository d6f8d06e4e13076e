/*
 * Reads and writes overtime requests and their signatures through a WorkflowContext, and checks an
 * employee's other requests for clashes. Add, Edit, Remove, SetBaseRequestCanceled and the
 * signature methods only stage changes on the context. None of them calls SaveChanges, so a later
 * save on the same context must commit them. GetAll builds one filtered, paged query limited to
 * the employees a security user may see. The conflict checks count the employee's open,
 * not-refused requests of main type 0 on the same date, and CheckEmployeeChangeDayOff reads a
 * separate change-day-off table with Dapper.
 */
using Dapper;
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities.AdministrativeRequests;
using DAL.Workflow.IRepositories.AdministrativeRequests;
using DAL.Workflow.Models;
using Microsoft.EntityFrameworkCore;
using DALTATO.ExtensionMethods;
using DALTATO.ExtensionMethods.Paging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DAL.Workflow.Repositories.AdministrativeRequests
{
    public class OverTimeRequestRepo : IOverTimeRequestRepo
    {
        /// <summary>
        /// Owned by this repository: Dispose disposes it and then sets the field to null.
        /// </summary>
        protected WorkflowContext _context;

        public OverTimeRequestRepo( WorkflowContext context)
        {
            _context = context;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // A second call finds the field null and returns, so Dispose may be called more than
            // once.
            if (!disposing) return;
            if (_context == null) return;
            _context.Dispose();
            _context = null;
        }

        public PagingResult<OverTimeRequest> GetAll(RequestSearchModel search)
        {
            // The sort is set before paging, so the newest records come first and each page
            // follows that order.
            search.SetSortByCustomColumn("RecordAddDate", SortDirection.Desc);

            // Both subqueries stay IQueryable, so the Contains calls below are sent to the
            // database with the main query rather than loading the codes first.
            var secUser = _context.SecurityUsers.Where(p => p.SecurityUserCode == search.SrchUserId)
                .Select(p => p.EmployeeCode).AsQueryable();
            var secUserEmployees = _context.SecurityUserEmployees.Where(p => p.SecurityUserCode == search.SrchUserId)
                .Select(p => p.EmployeeCode).AsQueryable();

            // The approval flags work as an OR-list: with DeptPending and DeptRefused set, rows
            // with DepartmentApproval 0 or 2 pass, and with no flag set no row passes. A row must
            // also belong to an employee linked to the security user or to that user's own
            // employee code. Creation dates are compared by day only.
            var result = _context.OverTimeRequests.Include(p => p.WfRequestStatus)
                .Include(p => p.EmployeeCodeNavigation)
                .Include(P=>P.OvertimeTypeCodeNavigation)
                .WhereIf(search.FromCreationDate.HasValue, p => p.RecordAddDate.Date >= search.FromCreationDate)
                .WhereIf(search.ToCreationDate.HasValue, p => p.RecordAddDate.Date <= search.ToCreationDate)
                .WhereIf(search.FromRequestDate.HasValue, p => p.RequestDate >= search.FromRequestDate)
                .WhereIf(search.ToRequestDate.HasValue, p => p.RequestDate <= search.ToRequestDate)
                .WhereIf(search.SrchMainType.HasValue, p => (int)p.MainType == search.SrchMainType)
                .Where(p => (search.DeptPending && p.DepartmentApproval == 0)
                     || (search.DeptAccepted && p.DepartmentApproval == 1)
                     || (search.DeptRefused && p.DepartmentApproval == 2))
                .WhereIf(search.SrchEmployeeId.HasValue, p => p.EmployeeId == search.SrchEmployeeId)
                .Where(p => secUserEmployees.Contains(p.EmployeeId)
                    || secUser.Contains(p.EmployeeId))
                .WhereIf(!string.IsNullOrEmpty(search.SrchSection), p => p.EmployeeCodeNavigation.SectionCode == search.SrchSection)
                .ToPagingResult(search.PagingRequest);

            return result;
        }

        public OverTimeRequest GetWithOutSigById(long id)
        {
            // No navigation properties are loaded, and null comes back when the id is absent.
            return _context.OverTimeRequests.Where(p => p.OverTimeRequestId == id).FirstOrDefault();
        }

        public bool TrackCanceledExist(long requestCode)
        {
            // True when some request holds requestCode as its CancelRequestNumber.
            return _context.OverTimeRequests.Any(x => x.CancelRequestNumber == requestCode);
        }

        public void SetBaseRequestCanceled(long overTimeRequestId)
        {
            var attach = _context.OverTimeRequests.Where(p =>
              p.OverTimeRequestId == overTimeRequestId).FirstOrDefault();
            attach.Closed = true;
            _context.OverTimeRequests.Attach(attach);
            // Only Closed is flagged as modified, so the later save writes just that column.
            _context.Entry(attach).Property(x => x.Closed).IsModified = true;
        }

        public OverTimeRequest GetDetails(long id)
        {
            return _context.OverTimeRequests.Include(p => p.EmployeeCodeNavigation)
                .Include(p => p.CreatedByNavigation)
                .Include(p => p.ModifiedByNavigation)
                .Include(p => p.WfRequestStatus)
                .Include(p => p.WfOverTimeRequestSignatures)
                .Include(p => p.TrackCodeNavigation)
                .Where(p => p.OverTimeRequestId == id).FirstOrDefault();
        }

        public OverTimeRequest GetById(long id)
        {
            // Loads the same related data as GetDetails.
            return _context.OverTimeRequests.Include(p => p.EmployeeCodeNavigation)
                .Include(p => p.CreatedByNavigation)
                .Include(p => p.ModifiedByNavigation)
                .Include(p => p.TrackCodeNavigation)
                .Include(p => p.WfOverTimeRequestSignatures)
                .Include(p => p.WfRequestStatus)
                .Where(p => p.OverTimeRequestId == id).FirstOrDefault();
        }

        public void Add(OverTimeRequest entity)
        {
            _context.OverTimeRequests.Add(entity);
        }

        public void Edit(OverTimeRequest entity)
        {
            var req = _context.OverTimeRequests.FirstOrDefault(p => p.OverTimeRequestId == entity.OverTimeRequestId);
            // SetValues copies the scalar properties of entity onto the tracked row. Navigation
            // collections such as the signatures are not copied; SaveRequestSignatures handles
            // those.
            _context.Entry(req).CurrentValues.SetValues(entity);
        }

        public void Remove(OverTimeRequest entity)
        {
            // The signatures are removed along with the request, so the entity's
            // WfOverTimeRequestSignatures must be loaded, as GetById and GetDetails do.
            _context.OverTimeRequestSignatures.RemoveRange(entity.WfOverTimeRequestSignatures);
            _context.OverTimeRequests.Remove(entity);
        }

        public List<OverTimeRequest> GetEmployeeOverTimeRequests(int employeeId)
        {
            return _context.OverTimeRequests.Where(p => p.EmployeeId == employeeId).ToList();
        }

        public void SaveRequestSignatures(OverTimeRequest entity)
        {
            // Replaces the stored set: the existing rows for this request are deleted and the
            // entity's collection is added. An empty collection therefore leaves the request with
            // no signatures.
            var data = _context.OverTimeRequestSignatures.Where(p => p.OverTimeRequestId == entity.OverTimeRequestId);
            _context.OverTimeRequestSignatures.RemoveRange(data);
            _context.OverTimeRequestSignatures.AddRange(entity.WfOverTimeRequestSignatures);
        }

        public void SaveRequestFinalSignatures(List<OverTimeRequestFinalSignature> entities)
        {
            // Appends only; earlier final signatures for the request are not removed.
            _context.OverTimeRequestFinalSignatures.AddRange(entities);
        }

        /// <summary>
        /// Returns the number of clashing requests, not a bool. Only open requests of main type 0
        /// that are not refused (DepartmentApproval 2) are compared. Together, the time conditions
        /// match any range that overlaps the new one, and also any range that just shares an
        /// endpoint with it.
        /// </summary>
        public int CheckDuplicateOverTimeRequest(OverTimeRequest entity)
        {
            // With an id of 0 (a new request) every row is compared. Otherwise the request's own
            // row is excluded, so editing it does not clash with itself.
            // The times are compared in memory: SQLite cannot order TimeSpan values.
            return _context.OverTimeRequests.Where(p => p.EmployeeId == entity.EmployeeId
          && (entity.OverTimeRequestId == 0 || p.OverTimeRequestId != entity.OverTimeRequestId)
          && p.DepartmentApproval != 2 
          && p.Closed != true 
          && p.MainType == 0
          && p.RequestDate == entity.RequestDate).AsEnumerable()
          .Count(p => (p.TimeFrom == entity.TimeFrom //100-500   100-->500
          ||  p.TimeTo == entity.TimeFrom //100-300   300-->500
          || (p.TimeFrom < entity.TimeFrom && p.TimeTo > entity.TimeFrom)//100-400   200-->500
          ||  p.TimeTo == entity.TimeTo //100-500   200-->500
          ||  p.TimeFrom == entity.TimeTo //100-200   200-->500
          || (p.TimeFrom < entity.TimeTo && p.TimeTo > entity.TimeTo)//100-400   300-->500
          || (p.TimeFrom >= entity.TimeFrom &&  p.TimeFrom <= entity.TimeTo)//200-300   100-->500
          || (p.TimeTo >= entity.TimeFrom && p.TimeTo <= entity.TimeTo ))); //300-500   100-->500
        }



        public int CheckDateConflictOverTimeRequest(OverTimeRequest entity)
        {
            // Uses the same filters as CheckDuplicateOverTimeRequest but without the time test, so
            // any other open, not-refused request of main type 0 on that date counts.
            return _context.OverTimeRequests.Count(p => p.EmployeeId == entity.EmployeeId
          && (entity.OverTimeRequestId == 0 || p.OverTimeRequestId != entity.OverTimeRequestId)
          && p.DepartmentApproval != 2
          && p.Closed != true
          && p.MainType == 0

          && (entity.OverTimeRequestId != 0 || p.OverTimeRequestId != entity.OverTimeRequestId)
          && p.RequestDate == entity.RequestDate);
        }

        public bool CheckEmployeeChangeDayOff(int employeeId, DateTime requestDate)
        {
            try
            {
                // The date is sent to SQL as yyyy-MM-dd text, with no time part.
                string formatedRequestDate = requestDate.ToString("yyyy-MM-dd");

                System.Text.StringBuilder sqlStatement = new System.Text.StringBuilder();
                sqlStatement.AppendLine(@"select * from WF_ChangeDayoffRequest where" +
                    " EmployeeId=@EmployeeId and RequestDate= @RequestDate and DepartmentApproval=1 ");
                var parameters = new Dictionary<string, object>
                {
                    { "EmployeeId", employeeId },
                    { "RequestDate", formatedRequestDate }
                };
                // Runs on the branch connection string rather than through _context. The values
                // are bound as parameters, not joined into the SQL text.
                var result = DALTATO.Dapper.DapperDataLayer.Query(ConnectionManager.BranchConnectionString, sqlStatement.ToString(), parameters);
                // True only when at least one accepted change-day-off row (DepartmentApproval 1)
                // exists; a null result gives false.
                return result?.Any() == true;
            }
            catch (Exception)
            {
            }
            // Any exception from the query is swallowed and gives false, the same answer as when
            // no accepted request exists.
            return false;
        }

    }
}
