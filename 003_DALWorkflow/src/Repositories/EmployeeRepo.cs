/*
 * Employee data access for the workflow: signer resolution, employee details, replacement and
 * guarantor lists, salary bands and attendance checks. Many lookups exist twice, once through the
 * EF workflow context and once as Dapper SQL on a connection string the caller passes. The
 * attendance members share one path: GetPunches reads the payroll punches of a day window, and
 * GetEmployeeOverTimeMinutes turns the first and last punch into times and a worked span. The
 * overtime, work-minute and day-off methods reuse that result. The salary and payroll queries take
 * their connection strings from ConnectionManager.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.BasicData;
using DAL.Workflow.Entities.RecruitRequests;
using DAL.Workflow.IRepositories;
using DAL.Workflow.Models;
using DALTATO.ExtensionMethods;
using Dapper;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;

namespace DAL.Workflow.Repositories
{
    /// <summary>
    /// Signers are resolved by user type: the employee himself, the section manager, a given
    /// user, or a user of that type linked to the employee. Attendance comes from the payroll
    /// punches (TimeCheckInOutPureData).
    /// </summary>
    public class EmployeeRepo : IEmployeeRepo<Employee>
    {
        /// <summary>
        /// Every lookup table is LEFT JOINed, so an employee missing a department, section or other
        /// code still returns one row, with null names. Name here is always the English name,
        /// unlike in the language-aware GetEmployeeInfo overload.
        /// </summary>
        private const string EmployeeInfoSql = "SELECT e.EmployeeCode, e.Name, e.Arabic_Name, e.Name AS English_Name, e.DivisionCode, dv.Name AS DivisionName, e.DepartmentCode," +
            " d.Name AS DepartmentName, d.ArabicName AS DepartmentNameAr, e.SectionCode, s.Name AS SectionName, s.ArabicName AS SectionNameAr," +
            " e.PositionCode, p.Name AS PositionName, p.ArabicName AS PositionNameAr, e.LevelCode, l.Name AS LevelName, e.LocationCode, lo.Name AS LocationName, e.CostCenter, c.Name AS CostCenterName" +
            " FROM Employees e LEFT JOIN Departments d ON d.DepartmentCode = e.DepartmentCode LEFT JOIN Sections s ON s.SectionCode = e.SectionCode" +
            " LEFT JOIN Positions p ON p.PositionCode = e.PositionCode LEFT JOIN Levels l ON l.LevelCode = e.LevelCode" +
            " LEFT JOIN Location lo ON lo.LocationCode = e.LocationCode LEFT JOIN Divisions dv ON dv.DivisionCode = e.DivisionCode" +
            " LEFT JOIN CostCenter c ON c.CostCenter = e.CostCenter WHERE e.EmployeeCode = @EmployeeCode";

        private WorkflowContext _context;

        public EmployeeRepo(WorkflowContext context)
        {
            _context = context;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes the injected context and clears the field, so a second call returns early.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposing)
                return;

            if (_context == null)
                return;

            _context.Dispose();
            _context = null;
        }

        public Employee GetById(int id)
        {
            // Null when no employee has the code.
            return _context.Employees.FirstOrDefault(p => p.EmployeeCode == id);
        }

        public Employee GetByIdWithEmpExtend(int id)
        {
            return _context.Employees.Include(p => p.EmployeesExtend).FirstOrDefault(p => p.EmployeeCode == id);
        }

        /// <summary>
        /// The employee code of the signer of this user type for the employee; a non-empty
        /// hierarchy code stands for the employee's section.
        /// </summary>
        public int? GetEmployeeType(int employeeId, int userType, int? userId, string hirarchyCode = "")
        {
            // A non-empty hirarchyCode replaces the employee's own section, so the section manager
            // can come from another section.
            var sectionCode = string.IsNullOrEmpty(hirarchyCode) ? GetEmployeeSectionCode(employeeId) : hirarchyCode;
            switch (userType)
            {
                case (int)PersonalUserType.Employee:
                    return employeeId;
                case (int)PersonalUserType.SectionManager:
                    return _context.Set<Section>().Where(p => p.SectionCode == sectionCode).Select(p => p.ManagerCode).FirstOrDefault();
                case (int)PersonalUserType.SpecifiedUser:
                    return _context.SecurityUsers.Where(p => p.SecurityUserCode == userId).Select(p => p.EmployeeCode).FirstOrDefault();
            }
            // For other user types, the candidates are users of that type, narrowed to userId when
            // given. Users linked to the employee in SecurityUserEmployees rank first, because
            // OrderByDescending puts true before false. Example: two users of the type where only
            // the second is linked; the second user's employee code is returned. Null when no user
            // has the type.
            var linkedUsers = _context.SecurityUserEmployees.Where(p => p.EmployeeCode == employeeId).Select(p => p.SecurityUserCode);
            return _context.SecurityUsers.Where(p => p.UserTypeCode == userType)
                .WhereIf(userId.HasValue, p => p.SecurityUserCode == userId)
                .OrderByDescending(p => linkedUsers.Contains(p.SecurityUserCode))
                .Select(p => p.EmployeeCode).FirstOrDefault();
        }

        public int? GetEmployeeTypeForClient(int employeeId, int userType, int? userId, string connection)
        {
            // Same resolution as GetEmployeeType, but in SQL on the given connection and always
            // with the employee's own section.
            using (var sqlConnection = new SqlConnection(connection))
            {
                var parameters = new { EmployeeId = employeeId, UserType = userType, UserId = userId };
                switch (userType)
                {
                    case (int)PersonalUserType.Employee:
                        return employeeId;
                    case (int)PersonalUserType.SectionManager:
                        return sqlConnection.Query<int?>("SELECT s.ManagerCode FROM Sections s INNER JOIN Employees e ON e.SectionCode = s.SectionCode WHERE e.EmployeeCode = @EmployeeId", parameters).FirstOrDefault();
                    case (int)PersonalUserType.SpecifiedUser:
                        return sqlConnection.Query<int?>("SELECT EmployeeCode FROM SecurityUser WHERE SecurityUserCode = @UserId", parameters).FirstOrDefault();
                }
                // "@UserId IS NULL" stands in for WhereIf, and the CASE gives linked users 0 so
                // they sort first.
                return sqlConnection.Query<int?>("SELECT u.EmployeeCode FROM SecurityUser u WHERE u.UserTypeCode = @UserType AND (@UserId IS NULL OR u.SecurityUserCode = @UserId)" +
                    " ORDER BY CASE WHEN EXISTS (SELECT 1 FROM SecurityUserEmployees ue WHERE ue.SecurityUserCode = u.SecurityUserCode AND ue.EmployeeCode = @EmployeeId) THEN 0 ELSE 1 END", parameters).FirstOrDefault();
            }
        }

        /// <summary>
        /// Resolves the signer against the section of the assignment request (academic section).
        /// </summary>
        public int? GetEmployeeTypeAcadmicSection(int employeeId, int userType, int? userId, int assignmentCode)
        {
            // A missing assignment or section becomes an empty string, so GetEmployeeType falls
            // back to the employee's own section.
            var sectionCode = _context.AssignmentRequests.Where(p => p.MasterRequestCode == assignmentCode).Select(p => p.SectionCode).FirstOrDefault();
            return GetEmployeeType(employeeId, userType, userId, sectionCode ?? "");
        }

        public int? GetEmployeeTypeBySection(int userType, int? userId, string sectionCode, string connection)
        {
            using (var sqlConnection = new SqlConnection(connection))
            {
                var parameters = new { UserType = userType, UserId = userId, SectionCode = sectionCode };
                // There is no Employee case here, so that user type goes to the generic query
                // below.
                if (userType == (int)PersonalUserType.SectionManager)
                    return sqlConnection.Query<int?>("SELECT ManagerCode FROM Sections WHERE SectionCode = @SectionCode", parameters).FirstOrDefault();
                if (userType == (int)PersonalUserType.SpecifiedUser)
                    return sqlConnection.Query<int?>("SELECT EmployeeCode FROM SecurityUser WHERE SecurityUserCode = @UserId", parameters).FirstOrDefault();
                // Ranks first the users linked to any employee of the section, not to one
                // employee.
                return sqlConnection.Query<int?>("SELECT u.EmployeeCode FROM SecurityUser u WHERE u.UserTypeCode = @UserType AND (@UserId IS NULL OR u.SecurityUserCode = @UserId)" +
                    " ORDER BY CASE WHEN EXISTS (SELECT 1 FROM SecurityUserEmployees ue INNER JOIN Employees e ON e.EmployeeCode = ue.EmployeeCode" +
                    " WHERE ue.SecurityUserCode = u.SecurityUserCode AND e.SectionCode = @SectionCode) THEN 0 ELSE 1 END", parameters).FirstOrDefault();
            }
        }

        public int? GetEmployeeTypeBySection(int userType, int? userId, string sectionCode)
        {
            if (userType == (int)PersonalUserType.SectionManager)
                return _context.Set<Section>().Where(p => p.SectionCode == sectionCode).Select(p => p.ManagerCode).FirstOrDefault();
            if (userType == (int)PersonalUserType.SpecifiedUser)
                return _context.SecurityUsers.Where(p => p.SecurityUserCode == userId).Select(p => p.EmployeeCode).FirstOrDefault();
            // Both sets stay queries and become nested subqueries, so the ranking runs in one SQL
            // statement.
            var sectionEmployees = _context.Employees.Where(p => p.SectionCode == sectionCode).Select(p => p.EmployeeCode);
            var linkedUsers = _context.SecurityUserEmployees.Where(p => sectionEmployees.Contains(p.EmployeeCode)).Select(p => p.SecurityUserCode);
            return _context.SecurityUsers.Where(p => p.UserTypeCode == userType)
                .WhereIf(userId.HasValue, p => p.SecurityUserCode == userId)
                .OrderByDescending(p => linkedUsers.Contains(p.SecurityUserCode))
                .Select(p => p.EmployeeCode).FirstOrDefault();
        }

        public SecurityUser GetEmployeeTargetByUser(int? userId)
        {
            return _context.SecurityUsers.Include(p => p.EmployeeCodeNavigation).FirstOrDefault(p => p.SecurityUserCode == userId);
        }

        public SecurityUser GetEmployeeTargetByUser(int? userId, string connection)
        {
            using (var sqlConnection = new SqlConnection(connection))
            {
                // The employee and his users are loaded only when the user has an EmployeeCode;
                // otherwise the navigation stays unset.
                var user = sqlConnection.Query<SecurityUser>("SELECT * FROM SecurityUser WHERE SecurityUserCode = @UserId", new { UserId = userId }).FirstOrDefault();
                if (user != null && user.EmployeeCode.HasValue)
                    user.EmployeeCodeNavigation = QueryEmployee(sqlConnection, user.EmployeeCode);
                return user;
            }
        }

        public Employee GetEmployeeTargetByEmployee(int? employeeTypeId)
        {
            // The employee comes with all of his security users.
            return _context.Employees.Include(p => p.SecurityUsers).FirstOrDefault(p => p.EmployeeCode == employeeTypeId);
        }

        public Employee GetEmployeeTargetByEmployee(int? employeeTypeId, string connection)
        {
            using (var sqlConnection = new SqlConnection(connection))
            {
                return QueryEmployee(sqlConnection, employeeTypeId);
            }
        }

        private static Employee QueryEmployee(SqlConnection sqlConnection, int? employeeCode)
        {
            // Selects every column plus Arabic_Name again as ArabicName, so Dapper fills that
            // property. The employee's users come from a second query on the same open connection.
            // Null when the employee does not exist.
            var employee = sqlConnection.Query<Employee>("SELECT *, Arabic_Name AS ArabicName FROM Employees WHERE EmployeeCode = @EmployeeCode", new { EmployeeCode = employeeCode }).FirstOrDefault();
            if (employee != null)
                employee.SecurityUsers = sqlConnection.Query<SecurityUser>("SELECT * FROM SecurityUser WHERE EmployeeCode = @EmployeeCode", new { EmployeeCode = employeeCode }).ToList();
            return employee;
        }

        public EmployeeInfo GetEmployeeInfo(int employeeId, string connection)
        {
            using (var sqlConnection = new SqlConnection(connection))
            {
                // Mapped from EmployeeInfoSql by column alias; null when the employee is missing.
                return sqlConnection.Query<EmployeeInfo>(EmployeeInfoSql, new { EmployeeCode = employeeId }).FirstOrDefault();
            }
        }

        /// <summary>
        /// Name and the lookup names follow the language; Arabic_Name and English_Name keep both.
        /// </summary>
        public EmployeeInfo GetEmployeeInfo(int employeeId, Languages LanguageId)
        {
            // Computed outside the query, so it is sent to the database as a parameter.
            bool isArabic = LanguageId == Languages.Arabic;
            // Each from with DefaultIfEmpty is a left join. A missing lookup row yields null, and
            // the null checks below then keep that name null instead of failing.
            var query = from e in _context.Employees
                        where e.EmployeeCode == employeeId
                        from d in _context.Set<Department>().Where(x => x.DepartmentCode == e.DepartmentCode).DefaultIfEmpty()
                        from s in _context.Set<Section>().Where(x => x.SectionCode == e.SectionCode).DefaultIfEmpty()
                        from p in _context.Set<Position>().Where(x => x.PositionCode == e.PositionCode).DefaultIfEmpty()
                        from l in _context.Set<Levels>().Where(x => x.LevelCode == e.LevelCode).DefaultIfEmpty()
                        from lo in _context.Set<Location>().Where(x => x.LocationCode == e.LocationCode).DefaultIfEmpty()
                        from dv in _context.Set<Division>().Where(x => x.DivisionCode == e.DivisionCode).DefaultIfEmpty()
                        from c in _context.Set<CostCenter>().Where(x => x.CostCenter1 == e.CostCenter).DefaultIfEmpty()
                        select new EmployeeInfo
                        {
                            EmployeeCode = e.EmployeeCode,
                            Name = isArabic ? e.ArabicName : e.Name,
                            Arabic_Name = e.ArabicName,
                            English_Name = e.Name,
                            DivisionCode = e.DivisionCode,
                            DivisionName = dv == null ? null : (isArabic ? dv.ArabicName : dv.Name),
                            DepartmentCode = e.DepartmentCode,
                            DepartmentName = d == null ? null : (isArabic ? d.ArabicName : d.Name),
                            DepartmentNameAr = d == null ? null : d.ArabicName,
                            SectionCode = e.SectionCode,
                            SectionName = s == null ? null : (isArabic ? s.ArabicName : s.Name),
                            SectionNameAr = s == null ? null : s.ArabicName,
                            PositionCode = e.PositionCode,
                            PositionName = p == null ? null : (isArabic ? p.ArabicName : p.Name),
                            PositionNameAr = p == null ? null : p.ArabicName,
                            LevelCode = e.LevelCode,
                            LevelName = l == null ? null : (isArabic ? l.Arabic_Name : l.Name),
                            LocationCode = e.LocationCode,
                            LocationName = lo == null ? null : (isArabic ? lo.ArabicName : lo.Name),
                            CostCenter = e.CostCenter,
                            CostCenterName = c == null ? null : (isArabic ? c.Arabic_Name : c.Name)
                        };
            return query.FirstOrDefault();
        }

        public DateTime? GetEmployeeHiringDate(int employeeId)
        {
            return _context.Employees.Where(p => p.EmployeeCode == employeeId).Select(p => p.HiringDate).FirstOrDefault();
        }

        public bool? GetEmployeeGender(int employeeId)
        {
            return _context.Employees.Where(p => p.EmployeeCode == employeeId).Select(p => p.Gender).FirstOrDefault();
        }

        public List<Employee> GetEmployeesByReplacementEmployeeCode(List<int> rplacementEmployeeCode)
        {
            return _context.Employees.Where(p => rplacementEmployeeCode.Contains(p.EmployeeCode)).ToList();
        }

        /// <summary>
        /// The replacement employee's name, Arabic for type 1 and English otherwise.
        /// </summary>
        public string GetEmpInfoByVacReplacement(int? empCode, byte vacEmployeeReplacementType)
        {
            return GetEmployeeNameByType(empCode, vacEmployeeReplacementType);
        }

        private string GetEmployeeNameByType(int? empCode, byte type)
        {
            // Any type other than 1 returns the English name; null comes back when the employee is
            // missing.
            return _context.Employees.Where(p => p.EmployeeCode == empCode).Select(p => type == 1 ? p.ArabicName : p.Name).FirstOrDefault();
        }

        /// <summary>
        /// Other employees of the searched section (of the employee's location when mandatory).
        /// </summary>
        public List<Employee> GetEmployeesReplacement(EmployeeSearch employeeSearch, string country, bool isLocationMandatory)
        {
            return GetEmployeesLike(employeeSearch, isLocationMandatory);
        }

        public List<Employee> GetEmployeesGuarantor(EmployeeSearch employeeSearch, string country, bool isByLocation, bool isLocationMandatory)
        {
            // The location filter applies when either flag is set.
            return GetEmployeesLike(employeeSearch, isByLocation || isLocationMandatory);
        }

        private List<Employee> GetEmployeesLike(EmployeeSearch employeeSearch, bool sameLocation)
        {
            // Location of the searching employee; null when no employee code is given or the code
            // is unknown.
            var location = _context.Employees.Where(p => p.EmployeeCode == employeeSearch.EmployeeCode).Select(p => p.LocationCode).FirstOrDefault();
            // Each filter is optional: the searching employee is excluded only when his code is
            // given, and the section applies only when one is named. Results are ordered by
            // employee code.
            return _context.Employees
                .WhereIf(employeeSearch.EmployeeCode.HasValue, p => p.EmployeeCode != employeeSearch.EmployeeCode)
                .WhereIf(!string.IsNullOrEmpty(employeeSearch.SectionCode), p => p.SectionCode == employeeSearch.SectionCode)
                .WhereIf(sameLocation, p => p.LocationCode == location)
                .OrderBy(p => p.EmployeeCode)
                .ToList();
        }

        /// <summary>
        /// Every location when the location is not mandatory; otherwise the employee's own, or
        /// empLocation when he has none.
        /// </summary>
        public List<byte> GetEmpLocations(int empCode, byte empLocation, bool isLocationMandatory)
        {
            if (!isLocationMandatory)
                return _context.Set<Location>().Select(p => p.LocationCode).ToList();
            var location = _context.Employees.Where(p => p.EmployeeCode == empCode).Select(p => p.LocationCode).FirstOrDefault();
            // Example: an employee with location 3 gets [3], and one without a location, called
            // with empLocation 5, gets [5].
            return new List<byte> { location ?? empLocation };
        }

        /// <summary>
        /// The employee's salary bands (EmployeesSalaryDetails) with the band names.
        /// </summary>
        public List<SalaryItem> GetEmployeeSalaryDetails(int? empCode, Languages LanguageId)
        {
            // Amount is selected twice, so both Amount and ItemValue are filled. The left join
            // keeps bands that have no Basis row, with null names. Both names are returned
            // whatever the language.
            const string sql = "SELECT s.BandCode, s.Amount, s.Amount AS ItemValue, b.Arabic_Name AS BasisNameAr, b.Name AS BasisNameEn" +
                " FROM EmployeesSalaryDetails s LEFT JOIN Basis b ON b.BandCode = s.BandCode WHERE s.EmployeeCode = @EmployeeCode ORDER BY s.BandCode";
            // Reads from the branch database, not through the workflow context.
            using (var connection = new SqlConnection(ConnectionManager.BranchConnectionString))
            {
                return connection.Query<SalaryItem>(sql, new { EmployeeCode = empCode }).ToList();
            }
        }

        public string GetEmpInfoByWFGuarantor(int? empCode, byte EmpGuarantorType)
        {
            return GetEmployeeNameByType(empCode, EmpGuarantorType);
        }

        public string GetEmployeeSectionCode(int employeeId)
        {
            return _context.Employees.Where(p => p.EmployeeCode == employeeId).Select(p => p.SectionCode).FirstOrDefault();
        }

        /// <summary>
        /// The punches of the attendance day, which starts startPeriod hours after midnight.
        /// </summary>
        private List<DateTime> GetPunches(int employeeCode, DateTime attendanceDate, int startPeriod)
        {
            // Example: attendanceDate the 5th with startPeriod 6 gives a window from 06:00 on the
            // 5th to 06:00 on the 6th.
            var from = attendanceDate.Date.AddHours(startPeriod);
            var to = from.AddDays(1);
            using (var connection = new SqlConnection(ConnectionManager.PayrollConnectionString))
            {
                // The SQL filter uses whole dates only, so it fetches the 5th and the 6th in full.
                // The exact window is applied after parsing. The punch text must be in dd/MM/yyyy
                // HH:mm:ss, or ParseExact throws.
                var rows = connection.Query<string>("SELECT CHECKTIMEText FROM TimeCheckInOutPureData WHERE EmployeeCode = @EmployeeCode AND MyDate >= @FromDate AND MyDate <= @ToDate",
                    new { EmployeeCode = employeeCode, FromDate = from.Date, ToDate = to.Date });
                // The window is half-open, so a punch exactly at its end belongs to the next
                // attendance day.
                return rows.Select(p => DateTime.ParseExact(p, "dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture))
                    .Where(p => p >= from && p < to).OrderBy(p => p).ToList();
            }
        }

        private double GetDailyWorkingHours()
        {
            double hours;
            var value = _context.Set<ConfigParameter>().Where(p => p.ConfigKey == "WFDailyWorkingHours").Select(p => p.ConfigValue).FirstOrDefault();
            // Parsed with the invariant culture, so "7.5" gives 7.5 hours; a missing or unparsable
            // value gives 0.
            return double.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out hours) ? hours : 0;
        }

        /// <summary>
        /// Minutes worked beyond the daily working hours.
        /// </summary>
        public double GetEmployeeOverMinutes(int employeeCode, DateTime attendanceDate, int startPeriod)
        {
            var attendance = GetEmployeeOverTimeMinutes(employeeCode, attendanceDate, startPeriod);
            // Example: punches at 08:00 and 17:30 give 570 minutes; with 8 daily hours, 570 - 480
            // = 90. Math.Max keeps the result at 0 or more. When the setting is missing the hours
            // are 0, and the whole span counts as over.
            return Math.Max(0, attendance.WorkMinutes - attendance.ShiftWorkingHours * 60);
        }

        /// <summary>
        /// Returns the first punch time ("H:mm"); no shift is assigned, so ShiftCode is 0.
        /// </summary>
        public string GetEmployeeOverTimeMinutes(int employeeCode, DateTime attendanceDate, int startPeriod, out string overTimeTo, out int ShiftCode)
        {
            // overTimeTo gets the last punch time; neither time is filled when there are fewer
            // than two punches.
            var attendance = GetEmployeeOverTimeMinutes(employeeCode, attendanceDate, startPeriod);
            overTimeTo = attendance.overTimeTo;
            ShiftCode = 0;
            return attendance.overTimeFrom;
        }

        public EmployeeOverTimeAttandace GetEmployeeOverTimeMinutes(int employeeCode, DateTime attendanceDate, int startPeriod)
        {
            var punches = GetPunches(employeeCode, attendanceDate, startPeriod);
            var result = new EmployeeOverTimeAttandace { ShiftWorkingHours = GetDailyWorkingHours() };
            // With fewer than two punches, neither the times nor WorkMinutes are filled, but
            // ShiftWorkingHours is set anyway.
            if (punches.Count > 1)
            {
                result.overTimeFrom = punches.First().ToString("H:mm");
                result.overTimeTo = punches.Last().ToString("H:mm");
                // Only the first and last punch count, so breaks between them are included.
                // Example: 07:55 to 16:10 gives 495 minutes, with the times "7:55" and "16:10" (H
                // has no leading zero).
                result.WorkMinutes = (punches.Last() - punches.First()).TotalMinutes;
            }
            return result;
        }

        /// <summary>
        /// True when the date is a day off of the employee (EmployeeDaysOff, payroll).
        /// </summary>
        public bool CheckDayOff(int employeeCode, DateTime overtimedate)
        {
            using (var connection = new SqlConnection(ConnectionManager.PayrollConnectionString))
            {
                // Matches on the date part only; any row for that day makes it a day off.
                return connection.Query<int>("SELECT COUNT(*) FROM EmployeeDaysOff WHERE EmployeeCode = @EmployeeCode AND DayOffDate = @DayOffDate",
                    new { EmployeeCode = employeeCode, DayOffDate = overtimedate.Date }).FirstOrDefault() > 0;
            }
        }

        /// <summary>
        /// A day off by attendance: no punch in the attendance day.
        /// </summary>
        public bool CheckDayOffAttendance(int employeeCode, DateTime attendanceDate, int startPeriod)
        {
            // Uses the same startPeriod window as the overtime methods.
            return GetPunches(employeeCode, attendanceDate, startPeriod).Count == 0;
        }

        /// <summary>
        /// True when the date falls in a holiday period (Holidays, payroll).
        /// </summary>
        public bool CheckHoliday(DateTime overtimedate)
        {
            using (var connection = new SqlConnection(ConnectionManager.PayrollConnectionString))
            {
                // Both ends of the holiday period are inclusive.
                return connection.Query<int>("SELECT COUNT(*) FROM Holidays WHERE @HolidayDate >= FromDate AND @HolidayDate <= ToDate",
                    new { HolidayDate = overtimedate.Date }).FirstOrDefault() > 0;
            }
        }

        public double GetEmployeeWorkMinutes(int employeeCode, DateTime attendanceDate, int startPeriod, out string acTimeIn, out string acTimeOut)
        {
            var attendance = GetEmployeeOverTimeMinutes(employeeCode, attendanceDate, startPeriod);
            acTimeIn = attendance.overTimeFrom;
            acTimeOut = attendance.overTimeTo;
            // Returns the full first-to-last span, without subtracting the daily hours as
            // GetEmployeeOverMinutes does.
            return attendance.WorkMinutes;
        }

        public Employee GetEmployeeName(int employeeId)
        {
            // Projects into a new Employee with only the code and both names; other properties
            // keep their defaults.
            return _context.Employees.Where(p => p.EmployeeCode == employeeId)
                .Select(p => new Employee { EmployeeCode = p.EmployeeCode, Name = p.Name, ArabicName = p.ArabicName }).FirstOrDefault();
        }

        public EmployeeInfo GetEmployeeInfoForPromotionRequest(int employeeId, Languages LanguageId)
        {
            // Same result as GetEmployeeInfo for the language.
            return GetEmployeeInfo(employeeId, LanguageId);
        }

        public EmployeeInfo GetDetailsEmployee(int employeeCode, Languages LanguageId)
        {
            // Same result as GetEmployeeInfo for the language.
            return GetEmployeeInfo(employeeCode, LanguageId);
        }

        public byte? GetEmployeeLevelCode(int employeeCode)
        {
            return _context.Employees.Where(p => p.EmployeeCode == employeeCode).Select(p => p.LevelCode).FirstOrDefault();
        }
    }
}
