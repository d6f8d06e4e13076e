/*
 * Serves the workflow layer's shared reads. It maps a security user to an employee and a location,
 * finds the employees a user or manager may see, looks up positions, delegations, templates,
 * request types, config parameters and attached files, and checks a position's salary budget. Most
 * queries are LINQ over WorkflowContext. Privileges and user sections are read with raw SQL
 * through Dapper on the same connection and, when one is open, the same transaction. The private
 * UserEmployees and ByLocation queries stay IQueryable, so the filters built on them compose into
 * one SQL statement. File changes are only staged here and reach the database when the context is
 * saved.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using Dapper;
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.BasicData;
using DAL.Workflow.IRepositories;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;

namespace DAL.Workflow.Repositories
{
    /// <summary>
    /// Shared lookups and queries. Tables that the model does not map (holidays, closing periods,
    /// day-offs, user privileges and sections) are read with Dapper on the context's connection.
    /// </summary>
    public partial class WfCommonRepo : IWfCommonRepo
    {
        /// <summary>
        /// The context passed in is disposed by Dispose, so a caller that shares one context among
        /// repositories must not dispose this repository while the others still use it.
        /// </summary>
        private WorkflowContext _context;

        public WfCommonRepo(WorkflowContext context)
        {
            _context = context;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// With disposing false nothing is released. Setting _context to null makes a second
        /// Dispose a no-op, and any query after disposal throws a NullReferenceException on
        /// _context.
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

        /// <summary>
        /// Runs raw SQL with Dapper on the connection EF already holds and passes EF's current
        /// transaction, if there is one, so the read joins it. SqlClient rejects a command that
        /// lacks the pending transaction of its connection. Dapper opens a closed connection for
        /// the call and closes it again afterwards.
        /// </summary>
        private List<T> Query<T>(string sql, object param)
        {
            return _context.Database.GetDbConnection().Query<T>(sql, param, _context.Database.CurrentTransaction?.GetDbTransaction()).ToList();
        }

        /// <summary>
        /// Opens a fresh SqlConnection for each call, outside the context and its transaction. All
        /// rows are read into the list before the using block closes the connection.
        /// </summary>
        private static List<T> Query<T>(string conn, string sql, object param)
        {
            using (var connection = new SqlConnection(conn))
            {
                return connection.Query<T>(sql, param).ToList();
            }
        }

        public Employee GetEmployeeByUserCode(int securityUserCode)
        {
            // Follows the user's employee navigation in SQL. The result is null when no such user
            // exists or the user has no employee.
            return _context.SecurityUsers.Where(p => p.SecurityUserCode == securityUserCode).Select(p => p.EmployeeCodeNavigation).FirstOrDefault();
        }

        public int GetEmployeeCodeByUserCode(int securityUserCode)
        {
            // EmployeeCode is nullable here, so a missing user and a user without an employee both
            // give 0.
            return _context.SecurityUsers.Where(p => p.SecurityUserCode == securityUserCode).Select(p => p.EmployeeCode).FirstOrDefault() ?? 0;
        }

        public byte GetLocationCodeByUserCode(int userCode, out int empCode)
        {
            // Both outputs fall back to 0 when the user has no employee, so callers cannot tell
            // that case apart from a real code of 0.
            var employee = GetEmployeeByUserCode(userCode);
            empCode = employee?.EmployeeCode ?? 0;
            return employee?.LocationCode ?? 0;
        }

        /// <summary>The employees whose sections the employee manages.</summary>
        public List<Employee> GetEmployees(int employeeCode)
        {
            // This query of the manager's section codes is not run on its own. It becomes a
            // subquery inside the employees query below, so only one statement is sent.
            var sections = _context.Set<Section>().Where(p => p.ManagerCode == employeeCode).Select(p => p.SectionCode);
            return _context.Employees.Where(p => sections.Contains(p.SectionCode)).ToList();
        }

        private IQueryable<Employee> UserEmployees(int securityUserCode)
        {
            // Both queries stay deferred. Callers add filters or Include before ToList, and the
            // whole chain is sent as one statement.
            var codes = _context.SecurityUserEmployees.Where(p => p.SecurityUserCode == securityUserCode).Select(p => p.EmployeeCode);
            return _context.Employees.Where(p => codes.Contains(p.EmployeeCode));
        }

        private IQueryable<Employee> ByLocation(IQueryable<Employee> query, bool isLocationMandatory, int securityUserCode)
        {
            // Example: user 7 maps to an employee at location 2, so only employees with
            // LocationCode 2 remain. If the user has no employee, the location falls back to 0 and
            // only employees at location 0 pass.
            if (!isLocationMandatory)
                return query;
            byte location = GetLocationCodeByUserCode(securityUserCode, out _);
            return query.Where(p => p.LocationCode == location);
        }

        public List<Employee> GetEmployeesByUserCode(int securityUserCode)
        {
            return UserEmployees(securityUserCode).ToList();
        }

        public List<Employee> GetEmployeesFullOptionByUserCode(int securityUserCode)
        {
            // Returns the same employees as GetEmployeesByUserCode, with their extension data and
            // security users loaded in the same query.
            return UserEmployees(securityUserCode).Include(p => p.EmployeesExtend).Include(p => p.SecurityUsers).ToList();
        }

        /// <summary>Employees of the user whose contract has expired.</summary>
        public List<Employee> GetEmployeesNotActice(int securityUserCode, string country, bool isLocationMandatory)
        {
            var query = ByLocation(UserEmployees(securityUserCode), isLocationMandatory, securityUserCode);
            // The comparison is strict: a contract that expires today is not returned, while one
            // that expired yesterday is. Employees with no expiry date are never returned.
            return query.Where(p => p.ContractExpireDate != null && p.ContractExpireDate < DateTime.Today).ToList();
        }

        public List<Employee> GetEmployeesByUserSearch(EmployeeSearch search, bool isLocationMandatory, int securityUserCode)
        {
            return ByLocation(UserEmployees(securityUserCode), isLocationMandatory, securityUserCode).ToList();
        }

        public List<Employee> GetEmployeesFullOptionByUserCodeSearch(EmployeeSearch search, bool isLocationMandatory, int securityUserCode)
        {
            // Returns the same set as GetEmployeesByUserSearch, with EmployeesExtend and
            // SecurityUsers loaded.
            return ByLocation(UserEmployees(securityUserCode), isLocationMandatory, securityUserCode).Include(p => p.EmployeesExtend).Include(p => p.SecurityUsers).ToList();
        }

        public List<Employee> GetAllEmployeesByLocation(EmployeeSearch search, bool isLocationMandatory)
        {
            var query = _context.Employees.AsQueryable();
            // Not limited to any user's own employees. The result is every employee or, when
            // location is mandatory, those at the location of the user in
            // ConnectionManager.ActionBy.
            if (isLocationMandatory)
            {
                byte location = GetLocationCodeByUserCode(ConnectionManager.ActionBy, out _);
                query = query.Where(p => p.LocationCode == location);
            }
            return query.ToList();
        }

        public List<Models.EmployeeInfo> GetEmployeeOldData(List<int> employeeIdz)
        {
            // Left joins keep an employee whose department, section, position, level or location
            // row is missing; the matching name fields are then null. employeeIdz becomes an IN
            // list, and an empty list gives an empty result.
            return (from e in _context.Employees
                    where employeeIdz.Contains(e.EmployeeCode)
                    join d in _context.Set<Department>() on e.DepartmentCode equals d.DepartmentCode into ds
                    from d in ds.DefaultIfEmpty()
                    join s in _context.Set<Section>() on e.SectionCode equals s.SectionCode into ss
                    from s in ss.DefaultIfEmpty()
                    join p in _context.Set<Position>() on e.PositionCode equals p.PositionCode into ps
                    from p in ps.DefaultIfEmpty()
                    join l in _context.Set<Levels>() on e.LevelCode equals l.LevelCode into ls
                    from l in ls.DefaultIfEmpty()
                    join o in _context.Set<Location>() on e.LocationCode equals o.LocationCode into os
                    from o in os.DefaultIfEmpty()
                    select new Models.EmployeeInfo
                    {
                        EmployeeCode = e.EmployeeCode,
                        Name = e.Name,
                        Arabic_Name = e.ArabicName,
                        English_Name = e.Name,
                        DivisionCode = e.DivisionCode,
                        DepartmentCode = e.DepartmentCode,
                        DepartmentName = d.Name,
                        DepartmentNameAr = d.ArabicName,
                        SectionCode = e.SectionCode,
                        SectionName = s.Name,
                        SectionNameAr = s.ArabicName,
                        PositionCode = e.PositionCode,
                        PositionName = p.Name,
                        PositionNameAr = p.ArabicName,
                        LevelCode = e.LevelCode,
                        LevelName = l.Name,
                        LocationCode = e.LocationCode,
                        LocationName = o.Name
                    }).ToList();
        }

        public Position GetEmployeePosition(int empCode)
        {
            // Deferred subquery. The result is null when the employee does not exist or no
            // position has that code.
            var positionCode = _context.Employees.Where(p => p.EmployeeCode == empCode).Select(p => p.PositionCode);
            return _context.Set<Position>().FirstOrDefault(p => positionCode.Contains(p.PositionCode));
        }

        /// <summary>Employees who stand in for the employee under a delegation running today.</summary>
        public List<int> GetReplacementEmployeeCode(int employeeCode)
        {
            var today = DateTime.Today;
            // Both ends of the range are inclusive, so a delegation that ends today still counts.
            // Distinct removes an employee who appears in several overlapping delegations.
            return _context.EmpDelegations.Where(p => p.DelegatorId == employeeCode && p.FromDate <= today && p.ToDate >= today)
                .Select(p => p.EmployeeId).Distinct().ToList();
        }

        public int? GetAirlineEmplyee(int employeeCode)
        {
            // Takes a row whose airline is set. With several such rows the query has no ordering,
            // so which airline comes back is not defined. The result is null when there is none.
            return _context.AirTicketDues.Where(p => p.EmployeeCode == employeeCode && p.AirlineCode != null).Select(p => p.AirlineCode).FirstOrDefault();
        }

        public bool CheckAuthorization(int userCode, int privilegeCode)
        {
            // Counts matching privilege rows with parameters. Any count above 0 grants the
            // privilege, so duplicate rows do not change the result.
            return Query<int>("SELECT COUNT(*) FROM SecurityUserPrivilege WHERE SecurityUserCode = @UserCode AND SecurityPrivilegeCode = @PrivilegeCode",
                new { UserCode = userCode, PrivilegeCode = privilegeCode }).FirstOrDefault() > 0;
        }

        public List<string> GetUserSections(int securityUserCode)
        {
            // Section codes come back as strings, read straight from a table that the model does
            // not map.
            return Query<string>("SELECT SectionCode FROM SecurityUserSection WHERE SecurityUserCode = @UserCode", new { UserCode = securityUserCode });
        }

        public List<string> GetUserSectionsBysecurityUser(int securityUserCode, byte locationCode)
        {
            // Two round trips: Dapper reads the section codes, then EF sends them as an IN list
            // together with the location filter. An empty list gives no sections.
            var codes = GetUserSections(securityUserCode);
            return _context.Set<Section>().Where(p => codes.Contains(p.SectionCode) && p.LocationCode == locationCode).Select(p => p.SectionCode).ToList();
        }

        public List<Section> GetUserSectionsByLocation(int userSections, byte locationCode)
        {
            // Applies the same filter as GetUserSectionsBysecurityUser but returns the Section
            // rows. userSections is the security user code.
            var codes = GetUserSections(userSections);
            return _context.Set<Section>().Where(p => codes.Contains(p.SectionCode) && p.LocationCode == locationCode).ToList();
        }

        /// <summary>
        /// The filter runs in SQL, and AsEnumerable moves the ranking into memory. A set level
        /// scores 2 and a set general type scores 1, so a level match beats a general type match.
        /// Example with level 3 and type 5: rows (null,null)=0, (null,5)=1, (3,null)=2 and (3,5)=3,
        /// so (3,5) is returned. A null argument lets rows of every level or type through, and rows
        /// carrying a code still rank higher. Rows with equal scores keep the order the database
        /// returned them in.
        /// </summary>
        public EmailTemplate GetEmailTemplate(int templateTypeCode, byte? levelCode = null, byte? generalTypeCode = null)
        {
            // The template for the exact level and general type wins over a generic one (null codes).
            return _context.Set<EmailTemplate>()
                .Where(p => p.EmailTemplateTypeCode == templateTypeCode
                    && (p.LevelCode == null || levelCode == null || p.LevelCode == levelCode)
                    && (p.GeneralTypeCode == null || generalTypeCode == null || p.GeneralTypeCode == generalTypeCode))
                .AsEnumerable()
                .OrderByDescending(p => (p.LevelCode != null ? 2 : 0) + (p.GeneralTypeCode != null ? 1 : 0))
                .FirstOrDefault();
        }

        public EmailTemplate GetEmailTemplateByCode(int EmailTemplateCode)
        {
            return _context.Set<EmailTemplate>().FirstOrDefault(p => p.EmailTemplateCode == EmailTemplateCode);
        }

        public MobileNotificationTemplate GetTemplateByNotificationTypeForRequest(int notificationType, int requestTypeCode)
        {
            return _context.Set<MobileNotificationTemplate>().FirstOrDefault(p => p.NotificationType == notificationType && p.RequestTypeCode == requestTypeCode);
        }

        public WfRequestType GetRequestType(int RequestTypeCode)
        {
            return _context.Set<WfRequestType>().FirstOrDefault(p => p.RequestTypeId == RequestTypeCode);
        }

        public List<WfRequestType> GetRequestTypes()
        {
            return _context.Set<WfRequestType>().Where(p => p.IsUsed == true).ToList();
        }

        public bool CheckSignatureRefusedComentMandatory(int requestTypeId)
        {
            // Returns false both when the flag is off and when no request type has this id.
            return _context.Set<WfRequestType>().Any(p => p.RequestTypeId == requestTypeId && p.SignatureRefusedComentMandatory);
        }

        public bool CheckSignatureApprovedComentMandatory(int requestTypeId)
        {
            return _context.Set<WfRequestType>().Any(p => p.RequestTypeId == requestTypeId && p.SignatureApprovedCommentMandatory);
        }

        public List<ConfigParameter> GetConfigParameterByConfigCategory(int configCategoryCode)
        {
            return _context.Set<ConfigParameter>().Where(p => p.ConfigCategoryCode == configCategoryCode).ToList();
        }

        /// <summary>configKey is a comma-separated list of keys, each optionally in single quotes.</summary>
        public List<ConfigParameter> GetConfigParameterByConfigKeyListString(string configKey)
        {
            // Example: "'A', B ,''" gives the keys A and B, and the empty quoted entry is dropped.
            // A null or empty string gives no keys and so no rows.
            var keys = (configKey ?? string.Empty).Split(',').Select(p => p.Trim().Trim('\'').Trim()).Where(p => p.Length > 0).ToList();
            return _context.Set<ConfigParameter>().Where(p => keys.Contains(p.ConfigKey)).ToList();
        }

        public void RemoveOldRequestsFiles(double id, int requestTypeCode)
        {
            // Only staged: the matching rows are loaded and marked deleted. They leave the
            // database when the context is saved, for instance by UnitOfWork.Commit.
            _context.Set<RequestsFile>().RemoveRange(_context.Set<RequestsFile>().Where(p => p.RequestId == id && p.RequestTypeCode == requestTypeCode));
        }

        public void AddRequestsFiles(List<RequestsFile> requestsFiles)
        {
            // Also staged until the context is saved.
            _context.Set<RequestsFile>().AddRange(requestsFiles);
        }

        public List<RequestsFile> GetRequestsFiles(double requestId, int requestTypeCode)
        {
            return _context.Set<RequestsFile>().Where(p => p.RequestId == requestId && p.RequestTypeCode == requestTypeCode).ToList();
        }

        /// <summary>
        /// Over budget when the total salary exceeds the position's salary budget. status: 0 no
        /// budget set for the position, 1 within budget, 2 over budget.
        /// </summary>
        public bool CheckPositionIsOverloadBudget(string positionCode, double totalSalary, out int status)
        {
            // A missing position and a position without a budget both give null, and so status 0
            // with false.
            var budget = _context.Set<Position>().Where(p => p.PositionCode == positionCode).Select(p => p.SalaryBudget).FirstOrDefault();
            if (budget == null)
            {
                status = 0;
                return false;
            }
            // Equal is not over: a budget of 1000 with a total of 1000 gives status 1 and false,
            // while a total of 1200 gives status 2 and true.
            status = totalSalary > budget.Value ? 2 : 1;
            return status == 2;
        }
    }
}
