/*
 * Looks up the delegation that is active for an employee on a date for one request type. One path
 * uses the EF context and the other runs Dapper SQL on a separate connection. Both return the
 * delegation with DelegatorEmployee attached, or null when none matches.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities;
using DAL.Workflow.IRepositories;
using Dapper;
using Microsoft.EntityFrameworkCore;
using System;
using System.Data.SqlClient;
using System.Linq;

namespace DAL.Workflow.Repositories
{
    public class EmployeeDelegationRepo : IEmployeeDelegationRepo<EmpDelegation>
    {
        private WorkflowContext _context;

        public EmployeeDelegationRepo(WorkflowContext context)
        {
            _context = context;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Disposes the injected context and clears the field, so repeated calls return early.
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
        /// The active delegation of the employee covering the request date for this request type,
        /// with the delegate employee; a delegation to the requesting employee himself is skipped.
        /// </summary>
        public EmpDelegation GetDelegatorUserId(DateTime requestDate, int employeeId, RequestType requestType, int? employeeCode)
        {
            // Active means RowStatusCode not 0 and the date inside FromDate..ToDate, both ends
            // included. The query has no ordering, so when several delegations match, which one
            // FirstOrDefault returns is not fixed.
            return _context.EmpDelegations.Include(p => p.DelegatorEmployee)
                .Where(p => p.RowStatusCode != 0 && p.EmployeeId == employeeId)
                .Where(p => requestDate >= p.FromDate && requestDate <= p.ToDate)
                .Where(p => p.EmpDelegationDetails.Any(d => d.DelegationTypeId == (int)requestType))
                .Where(p => employeeCode == null || p.DelegatorId != employeeCode)
                .FirstOrDefault();
        }

        public EmpDelegation GetDelegatorUser(DateTime requestDate, int employeeId, RequestType requestType, string connection)
        {
            // Parameters are bound by name, and Arabic_Name is aliased to ArabicName so Dapper can
            // fill that property. This query has no filter like employeeCode, so it can return a
            // delegation to any employee.
            const string sql = "SELECT d.*, e.EmployeeCode, e.Name, e.Arabic_Name AS ArabicName, e.Email, e.LevelCode, e.SectionCode, e.DepartmentCode, e.DivisionCode" +
                " FROM EmpDelegation d INNER JOIN Employees e ON e.EmployeeCode = d.DelegatorId" +
                " WHERE d.RowStatusCode <> 0 AND d.EmployeeId = @EmployeeId AND @RequestDate >= d.FromDate AND @RequestDate <= d.ToDate" +
                " AND EXISTS (SELECT 1 FROM EmpDelegationDetails dd WHERE dd.DelegationId = d.DelegationId AND dd.DelegationTypeId = @DelegationTypeId)";
            using (var sqlConnection = new SqlConnection(connection))
            {
                // splitOn "EmployeeCode" cuts each row at the EmployeeCode column. The delegation
                // columns before it map to EmpDelegation and the employee columns after it map to
                // Employee, and the callback joins the two. Dapper buffers the rows, so
                // FirstOrDefault finishes before the using block closes the connection.
                return sqlConnection.Query<EmpDelegation, Employee, EmpDelegation>(sql, (delegation, employee) =>
                {
                    delegation.DelegatorEmployee = employee;
                    return delegation;
                }, new { EmployeeId = employeeId, RequestDate = requestDate, DelegationTypeId = (int)requestType }, splitOn: "EmployeeCode").FirstOrDefault();
            }
        }
    }
}
