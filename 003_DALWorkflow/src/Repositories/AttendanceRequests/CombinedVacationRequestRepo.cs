using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.AttendanceRequests;
using DAL.Workflow.IRepositories.AttendanceRequests;
using DAL.Workflow.Models;
using Dapper;
using DALTATO.ExtensionMethods;
using DALTATO.ExtensionMethods.Paging;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

namespace DAL.Workflow.Repositories.AttendanceRequests
{
    /// <summary>
    /// Combined vacation requests: the rows of one request share a unit number.
    /// </summary>
    public class CombinedVacationRequestRepo : ICombinedVacationRequestRepo
    {
        private WorkflowContext _context;

        public CombinedVacationRequestRepo(WorkflowContext context)
        {
            _context = context;
        }

        private IQueryable<VacationRequest> Requests
        {
            get { return _context.Set<VacationRequest>(); }
        }

        /// <summary>
        /// Only the live rows (not refused, not canceled) of a plain request count as overlapping.
        /// </summary>
        private IQueryable<VacationRequest> LiveOverlapping(int employeeId, DateTime fromDate, DateTime toDate)
        {
            return Requests.Where(p => p.EmployeeId == employeeId && p.DepartmentApproval != 2 && p.Canceled != true && p.MainType == 0
                && p.FromDate <= toDate && p.ToDate >= fromDate);
        }

        /// <summary>
        /// One row (the first) of each combined request visible to the searching user, newest first.
        /// </summary>
        public PagingResult<VacationRequest> GetAll(RequestSearchModel search)
        {
            search.SetSortByCustomColumn("AddDate", DALTATO.ExtensionMethods.Paging.SortDirection.Descending);
            var secUser = _context.SecurityUsers.Where(p => p.SecurityUserCode == search.SrchUserId).Select(p => p.EmployeeCode);
            var secUserEmployees = _context.SecurityUserEmployees.Where(p => p.SecurityUserCode == search.SrchUserId).Select(p => p.EmployeeCode);
            var secEmployees = _context.Employees.Where(p => p.GeneralTypeCode == search.SrcGeneralTypeCode).Select(p => p.EmployeeCode);
            var requests = Requests;
            return requests
                .Include(p => p.WfRequestStatus)
                .Include(p => p.EmployeeCodeNavigation)
                .Where(p => !requests.Any(o => o.UnitNumber == p.UnitNumber && o.VacationRequestId < p.VacationRequestId))
                .WhereIf(search.HRPending || search.HRAccepted || search.HRRefused, p => (search.HRPending && p.Hrapproval == 0) || (search.HRAccepted && p.Hrapproval == 1) || (search.HRRefused && p.Hrapproval == 2))
                .Where(p => (search.DeptPending && p.DepartmentApproval == 0) || (search.DeptAccepted && p.DepartmentApproval == 1) || (search.DeptRefused && p.DepartmentApproval == 2))
                .WhereIf(search.FromCreationDate.HasValue, p => p.AddDate.Date >= search.FromCreationDate)
                .WhereIf(search.ToCreationDate.HasValue, p => p.AddDate.Date <= search.ToCreationDate)
                .WhereIf(search.FromRequestDate.HasValue, p => p.FromDate >= search.FromRequestDate)
                .WhereIf(search.ToRequestDate.HasValue, p => p.FromDate <= search.ToRequestDate)
                .WhereIf(search.SrchMainType.HasValue, p => (int)p.MainType == search.SrchMainType)
                .WhereIf(search.SrchEmployeeId.HasValue, p => p.EmployeeId == search.SrchEmployeeId)
                .Where(p => secUserEmployees.Contains(p.EmployeeId) || secUser.Contains(p.EmployeeId))
                .WhereIf(!string.IsNullOrEmpty(search.SrchSection), p => p.EmployeeCodeNavigation.SectionCode == search.SrchSection)
                .WhereIf(!string.IsNullOrEmpty(search.SrchDivision), p => p.EmployeeCodeNavigation.DivisionCode == search.SrchDivision)
                .WhereIf(!string.IsNullOrEmpty(search.SrchDepartment), p => p.EmployeeCodeNavigation.DepartmentCode == search.SrchDepartment)
                .WhereIf(search.SrcGeneralTypeCode.HasValue, p => secEmployees.Contains(p.EmployeeId))
                .ToPagingResult(search.PagingRequest);
        }

        private IQueryable<VacationRequest> WithDetails()
        {
            return Requests
                .Include(p => p.WfRequestStatus)
                .Include(p => p.TrackCodeNavigation)
                .Include(p => p.VacationRequestSignatures)
                .Include(p => p.CreatedByNavigation)
                .Include(p => p.EmployeeCodeNavigation);
        }

        /// <summary>
        /// The first row of the combined request with this unit number.
        /// </summary>
        public VacationRequest GetById(long unitNumber)
        {
            return WithDetails().Where(p => p.UnitNumber == unitNumber).OrderBy(p => p.VacationRequestId).FirstOrDefault();
        }

        public VacationRequest GetByIdForCancel(long id)
        {
            return WithDetails().FirstOrDefault(p => p.VacationRequestId == id);
        }

        public List<VacationRequest> CombinedVacationsRequestDetails(double unitNumber)
        {
            return Requests.Where(p => p.UnitNumber == unitNumber).OrderBy(p => p.FromDate).ToList();
        }

        public List<RequestsFile> GetRequestsFiles(double unitNumber)
        {
            return _context.Set<RequestsFile>().Where(p => p.RequestId == unitNumber && p.RequestTypeCode == (int)RequestType.VacationRequest).ToList();
        }

        /// <summary>
        /// The last row of the combined request with this unit number, which holds its signatures.
        /// </summary>
        public VacationRequest GetDetails(double id)
        {
            return WithDetails().Where(p => p.UnitNumber == id).OrderByDescending(p => p.VacationRequestId).FirstOrDefault();
        }

        public VacationRequest GetWithOutSigById(long id)
        {
            return Requests.FirstOrDefault(p => p.VacationRequestId == id);
        }

        /// <summary>
        /// Every row of the unit, the last one (which holds the signatures) first.
        /// </summary>
        public List<VacationRequest> GetWithSigByUnitNum(long unitNumber)
        {
            return Requests.Include(p => p.VacationRequestSignatures).Where(p => p.UnitNumber == unitNumber).OrderByDescending(p => p.VacationRequestId).ToList();
        }

        /// <summary>
        /// Flags only the Canceled column; nothing is written until the unit of work commits.
        /// </summary>
        public void SetBaseRequestCanceled(long vacationRequestId)
        {
            var request = _context.Set<VacationRequest>().First(p => p.VacationRequestId == vacationRequestId);
            request.Canceled = true;
            _context.Entry(request).Property(p => p.Canceled).IsModified = true;
        }

        public void Add(VacationRequest entity)
        {
            _context.Set<VacationRequest>().Add(entity);
        }

        /// <summary>
        /// Copies the scalar values onto the tracked row; signatures are not copied.
        /// </summary>
        public void Edit(VacationRequest entity)
        {
            var request = _context.Set<VacationRequest>().First(p => p.VacationRequestId == entity.VacationRequestId);
            _context.Entry(request).CurrentValues.SetValues(entity);
        }

        public void Remove(List<VacationRequest> entity)
        {
            foreach (var request in entity)
                _context.Set<VacationRequestSignature>().RemoveRange(request.VacationRequestSignatures);
            _context.Set<VacationRequest>().RemoveRange(entity);
        }

        public List<VacationRequest> GetEmployeeVacationRequests(int employeeId)
        {
            return Requests.Where(p => p.EmployeeId == employeeId).ToList();
        }

        /// <summary>
        /// Replaces the stored signature set of the row with the entity's signatures.
        /// </summary>
        public void SaveRequestSignatures(VacationRequest entity)
        {
            var signatures = _context.Set<VacationRequestSignature>();
            signatures.RemoveRange(signatures.Where(p => p.VacationRequestId == entity.VacationRequestId));
            signatures.AddRange(entity.VacationRequestSignatures);
        }

        /// <summary>
        /// The unit number for a new combined request: one above the highest in use.
        /// </summary>
        public double GetMaxUnitNumber()
        {
            return (Requests.Max(p => (double?)p.UnitNumber) ?? 0) + 1;
        }

        /// <summary>
        /// Removes the rows (and their signatures) of the unit whose ids are not in the list.
        /// </summary>
        public void DeleteVacationNotFound(List<long> vacationRequestId, double unitNumber)
        {
            var removed = _context.Set<VacationRequest>().Where(p => p.UnitNumber == unitNumber && !vacationRequestId.Contains(p.VacationRequestId)).ToList();
            var removedIds = removed.Select(p => p.VacationRequestId).ToList();
            _context.Set<VacationRequestSignature>().RemoveRange(_context.Set<VacationRequestSignature>().Where(p => removedIds.Contains(p.VacationRequestId)));
            _context.Set<VacationRequest>().RemoveRange(removed);
        }

        /// <summary>
        /// Days of the employee's leave transactions of this vacation type overlapping the range;
        /// null when there is none.
        /// </summary>
        public double? GetLeaveTransactionByEmpCodeAndVacationCode(int employeeCode, int vacationCode, DateTime fromDate, DateTime toDate)
        {
            var days = _context.Set<LeaveTransaction>()
                .Where(p => p.EmployeeCode == employeeCode && p.VacationCode == vacationCode && p.FromDate <= toDate && p.ToDate >= fromDate)
                .Select(p => p.DaysCount).ToList();
            return days.Count == 0 ? (double?)null : days.Sum();
        }

        public List<LeaveTransaction> GetLeaveTransactionByEmpCode(int employeeCode)
        {
            return _context.Set<LeaveTransaction>().Where(p => p.EmployeeCode == employeeCode).ToList();
        }

        /// <summary>
        /// The employee's plain requests still waiting for a decision.
        /// </summary>
        public IQueryable<VacationRequest> PendingVacationRequest(int employeeId)
        {
            return Requests.Where(p => p.EmployeeId == employeeId && p.DepartmentApproval == 0 && p.MainType == 0 && p.Canceled != true);
        }

        /// <summary>
        /// Days of the employee's live requests of this type overlapping the range, leaving out
        /// the given request; null when there is none.
        /// </summary>
        public int? GetVacationResult(int employeeCode, long? vacationRequestId, byte vacationTypeId, DateTime fromDate, DateTime toDate)
        {
            var days = LiveOverlapping(employeeCode, fromDate, toDate)
                .Where(p => p.VacationTypeId == vacationTypeId && p.VacationRequestId != vacationRequestId)
                .Select(p => p.DaysCount).ToList();
            return days.Count == 0 ? (int?)null : days.Sum();
        }

        /// <summary>
        /// The employee's live requests of this type other than the given one, latest first.
        /// </summary>
        public IQueryable<VacationRequest> GetVacationForCheckRepeat(long? vacationRequestId, int vacationCode, int empCode)
        {
            return Requests.Where(p => p.EmployeeId == empCode && p.VacationTypeId == vacationCode && p.DepartmentApproval != 2 && p.Canceled != true
                    && p.MainType == 0 && p.VacationRequestId != vacationRequestId)
                .OrderByDescending(p => p.FromDate);
        }

        /// <summary>
        /// The vacation settings (keys starting with "Vac").
        /// </summary>
        public List<ConfigParameter> GetConfigParameterForVacation()
        {
            return _context.Set<ConfigParameter>().Where(p => p.ConfigKey.StartsWith("Vac")).ToList();
        }

        /// <summary>
        /// Callers pass the month first, then the year, then the employee code.
        /// </summary>
        public VacationsBalances GetVacationsBalances(int month, int year, int employeeCode)
        {
            return _context.Set<VacationsBalances>().FirstOrDefault(p => p.EmployeeCode == employeeCode && p.PYear == year && p.Period == month);
        }

        /// <summary>
        /// Days in the range that are the employee's days off or holidays (payroll tables).
        /// </summary>
        public int? GetDayOffandHolidayCount(DateTime startDate, DateTime endDate, int employeeCode)
        {
            using (var connection = new SqlConnection(ConnectionManager.PayrollConnectionString))
            {
                var daysOff = connection.Query<DateTime>("SELECT DayOffDate FROM EmployeeDaysOff WHERE EmployeeCode = @EmployeeCode AND DayOffDate >= @StartDate AND DayOffDate <= @EndDate",
                    new { EmployeeCode = employeeCode, StartDate = startDate.Date, EndDate = endDate.Date }).Select(p => p.Date).ToList();
                var holidays = connection.Query<(DateTime FromDate, DateTime ToDate)>("SELECT FromDate, ToDate FROM Holidays WHERE FromDate <= @EndDate AND ToDate >= @StartDate",
                    new { StartDate = startDate.Date, EndDate = endDate.Date }).ToList();
                int count = 0;
                for (var day = startDate.Date; day <= endDate.Date; day = day.AddDays(1))
                {
                    if (daysOff.Contains(day) || holidays.Any(h => day >= h.FromDate.Date && day <= h.ToDate.Date))
                        count++;
                }
                return count;
            }
        }

        /// <summary>
        /// True when another live request already names the same replacement in overlapping dates.
        /// </summary>
        public bool CheckDuplicateReplacementRequest(VacationRequest model, long? vacationRequestId)
        {
            return Requests.Any(p => p.ReplacementEmployeeCode == model.ReplacementEmployeeCode && p.DepartmentApproval != 2 && p.Canceled != true
                && p.MainType == 0 && p.VacationRequestId != vacationRequestId && p.FromDate <= model.ToDate && p.ToDate >= model.FromDate);
        }

        /// <summary>
        /// True when the replacement has a live vacation of their own in the dates.
        /// </summary>
        public bool CheckDuplicateReplacementVacation(VacationRequest model)
        {
            return model.ReplacementEmployeeCode.HasValue
                && LiveOverlapping(model.ReplacementEmployeeCode.Value, model.FromDate, model.ToDate).Any();
        }

        public bool CheckDuplicateVacationRequest(VacationRequest model, long? vacationRequestId)
        {
            return LiveOverlapping(model.EmployeeId, model.FromDate, model.ToDate).Any(p => p.VacationRequestId != vacationRequestId);
        }

        public bool CheckDuplicateLeaveTransaction(VacationRequest model)
        {
            return _context.Set<LeaveTransaction>().Any(p => p.EmployeeCode == model.EmployeeId && p.FromDate <= model.ToDate && p.ToDate >= model.FromDate);
        }

        public bool CheckVacationRequestIdIsFound(long requestId)
        {
            return Requests.Any(p => p.VacationRequestId == requestId);
        }

        /// <summary>
        /// The employee's approved timed vacation covering the whole range, or null.
        /// </summary>
        public VacationRequest CheckIfEmpHaveVacationByTime(int empCode, DateTime requestFromDate, DateTime requestToDate)
        {
            return Requests.FirstOrDefault(p => p.EmployeeId == empCode && p.DepartmentApproval == 1 && p.Canceled != true && p.ShowVacationTime
                && p.FromDate <= requestFromDate && p.ToDate >= requestToDate);
        }

        public VacationCalculationWayModel GetVacationCalculationWayByCode(byte vacationCalcCode)
        {
            return DALTATO.Dapper.DapperDataLayer.Query<VacationCalculationWayModel>(ConnectionManager.BranchConnectionString,
                "SELECT Months1, Months2 FROM VacationCalculationWays WHERE VacationCalcCode = @VacationCalcCode",
                new Dictionary<string, object> { { "VacationCalcCode", vacationCalcCode } }).FirstOrDefault();
        }

        public List<VacationsBalancesModel> GetEmployeeVacationBalances(int employeeCode)
        {
            return _context.Set<VacationsBalances>().Where(p => p.EmployeeCode == employeeCode)
                .OrderBy(p => p.PYear).ThenBy(p => p.Period)
                .Select(p => new VacationsBalancesModel { PYear = p.PYear, Period = p.Period, TAnnual = p.TAnnual }).ToList();
        }

        public bool TrackCanceledExist(long requestCode)
        {
            return Requests.Any(p => p.CancelRequestNumber == requestCode);
        }

        public bool CheckEmpHaveVacationRequestInDate(DateTime fromDate, DateTime toDate, int employeeId)
        {
            return LiveOverlapping(employeeId, fromDate.Date, toDate.Date.AddDays(1).AddTicks(-1)).Any();
        }

        /// <summary>
        /// The dates the employee has an attendance record in the given monthly attendance table
        /// (TimeAttendyyyyMM, payroll database).
        /// </summary>
        public List<DateTime> CheckDateByEmployeeInTimeAttend(string timeAttendTable, int employeeId)
        {
            using (var connection = new SqlConnection(ConnectionManager.PayrollConnectionString))
            {
                return connection.Query<DateTime>("SELECT AttendDate FROM [" + timeAttendTable + "] WHERE EmployeeCode = @EmployeeCode",
                    new { EmployeeCode = employeeId }).ToList();
            }
        }

        /// <summary>
        /// Logs an image sent by the mobile app; true when the row was written.
        /// </summary>
        public bool TestImagesMobile(string ImageBase64, int RerquestType, string ImagesName, string ExceptionMessage, string ActionWhere)
        {
            return _context.Database.ExecuteSql($"INSERT INTO TestImagesMobile (ImageBase64, RequestType, ImagesName, ExceptionMessage, ActionWhere, AddDate) VALUES ({ImageBase64}, {RerquestType}, {ImagesName}, {ExceptionMessage}, {ActionWhere}, {DateTime.Now})") > 0;
        }
    }
}
