/*
 * Contract for delegation requests that lacks the paged GetAll. Add and Remove take
 * EmployeeDelegationRequest, and one member maps a delegation id back to its master request code.
 */
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.AdministrativeRequests;

namespace DAL.Workflow.IRepositories.AdministrativeRequests
{
    public interface IEmployeeDelegationRequestRepo
    {
        WfMasterRequest GetById(int id);
        WfMasterRequest GetEmployeeDelegationRequest(int id);
        void Add(EmployeeDelegationRequest entity);
        /// <summary>
        /// Returns a plain int, so there is no nullable signal for a missing delegation.
        /// </summary>
        int GetMasterRequestCodeByDelegationId(int delegationId);
        void Remove(EmployeeDelegationRequest entity);
    }
}
