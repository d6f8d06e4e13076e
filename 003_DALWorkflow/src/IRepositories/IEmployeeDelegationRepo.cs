/*
 * A disposable contract that finds an employee's delegation for a request date and request type,
 * either by employee code or through a caller-supplied connection string.
 */
using System;
using DAL.Workflow.Entities;

namespace DAL.Workflow.IRepositories
{
    public interface IEmployeeDelegationRepo<TEmployeeDelegation> : IDisposable
    {
        EmpDelegation GetDelegatorUserId(DateTime requestDate, int employeeId, RequestType requestType, int? employeeCode);

        EmpDelegation GetDelegatorUser(DateTime requestDate, int employeeId, RequestType requestType, string connection);
    }
}
