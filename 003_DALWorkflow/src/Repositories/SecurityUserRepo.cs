/*
 * Reads security users, user types and mobile device data. Queries on users and types go through
 * the EF WorkflowContext. The employee lookup that takes a connection string and the two mobile
 * device queries open their own SqlConnection and run SQL through Dapper. The repository owns the
 * context it is given and releases it in Dispose.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities;
using DAL.Workflow.IRepositories;
using DALTATO.ExtensionMethods;
using Dapper;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;

namespace DAL.Workflow.Repositories
{
    public class SecurityUserRepo : ISecurityUserRepo<SecurityUser>
    {
        private WorkflowContext _context;

        public SecurityUserRepo(WorkflowContext context)
        {
            _context = context;
        }

        public void Dispose()
        {
            // Disposing the repository disposes its context, so no other method may be called
            // afterwards, and any other holder of that context loses it too.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposing)
                return;

            if (_context == null)
                return;

            _context.Dispose();
            // Nulling the field makes a second Dispose do nothing.
            _context = null;
        }

        public SecurityUser GetById(int userCode)
        {
            return _context.SecurityUsers.Include(p => p.EmployeeCodeNavigation).FirstOrDefault(p => p.SecurityUserCode == userCode);
        }

        public UserType GetUserTypeById(int userTypeCode)
        {
            return _context.Set<UserType>().FirstOrDefault(p => p.UserTypeCode == userTypeCode);
        }

        public List<UserType> GetUserTypesByIdsList(List<int> userTypeCodes)
        {
            return _context.Set<UserType>().Where(p => userTypeCodes.Contains(p.UserTypeCode)).ToList();
        }

        public int? GetUserIdByEmployeeCode(int employeeCode)
        {
            // Casting to int? lets FirstOrDefault return null, rather than 0, when no user
            // matches.
            return _context.SecurityUsers.Where(p => p.EmployeeCode == employeeCode).Select(p => (int?)p.SecurityUserCode).FirstOrDefault();
        }

        public int? GetUserIdByEmployeeCode(int employeeCode, string conn)
        {
            using (var connection = new SqlConnection(conn))
            {
                // Runs against the database named by conn, outside the EF context and its pending
                // changes; returns null when no row matches.
                return connection.Query<int?>("SELECT SecurityUserCode FROM SecurityUser WHERE EmployeeCode = @EmployeeCode", new { EmployeeCode = employeeCode }).FirstOrDefault();
            }
        }

        /// <summary>
        /// The users of the group (user type) other than userCode; when the location is mandatory,
        /// only users whose employee works in locationCode.
        /// </summary>
        public List<SecurityUser> FindUsersByGroup(int locationCode, int userCode, bool isLocationManadatory, int? groupCode)
        {
            // The caller's own user is always excluded, whatever the group and location arguments
            // are.
            return _context.SecurityUsers.Include(p => p.EmployeeCodeNavigation)
                .Where(p => p.SecurityUserCode != userCode)
                .WhereIf(groupCode.HasValue, p => p.UserTypeCode == groupCode)
                .WhereIf(isLocationManadatory, p => p.EmployeeCodeNavigation.LocationCode == locationCode)
                .ToList();
        }

        public SecurityUser GetSecurityUserByType(int userTypeCode)
        {
            // Ordering makes the choice stable: with users 7 and 3 of the type, user 3 is
            // returned, and null is returned when the type has no users.
            return _context.SecurityUsers.Where(p => p.UserTypeCode == userTypeCode).OrderBy(p => p.SecurityUserCode).FirstOrDefault();
        }

        public List<int> GetUsersFromMobileToken(List<int> userIdz)
        {
            // Null or empty input returns an empty list without opening a connection.
            if (userIdz == null || userIdz.Count == 0)
                return new List<int>();
            using (var connection = new SqlConnection(ConnectionManager.BranchConnectionString))
            {
                // Dapper expands the list into an IN clause; a user with several device rows
                // appears once per row.
                return connection.Query<int>("SELECT SecurityUserCode FROM MobileDevices WHERE SecurityUserCode IN @UserIdz", new { UserIdz = userIdz }).ToList();
            }
        }

        /// <summary>
        /// The FCM token of a device is its DeviceId in MobileDevices.
        /// </summary>
        public List<string> GetUserFcmToken(int userId)
        {
            using (var connection = new SqlConnection(ConnectionManager.BranchConnectionString))
            {
                // Returns one entry per device row of the user, or an empty list when the user has
                // none.
                return connection.Query<string>("SELECT DeviceId FROM MobileDevices WHERE SecurityUserCode = @UserId", new { UserId = userId }).ToList();
            }
        }
    }
}
