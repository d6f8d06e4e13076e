/*
 * Reads and stages employee delegation requests directly on its own context, without the shared
 * master-request base. GetById loads the master request with its delegation rows, employee,
 * creator, track, status and signatures. GetEmployeeDelegationRequest loads only the delegation
 * rows. Add and Remove stage changes that the caller must save.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.AdministrativeRequests;
using DAL.Workflow.IRepositories.AdministrativeRequests;
using Microsoft.EntityFrameworkCore;
using System.Linq;

namespace DAL.Workflow.Repositories.AdministrativeRequests
{
    public class EmployeeDelegationRequestRepo : IEmployeeDelegationRequestRepo
    {
        protected WorkflowContext _context;

        public EmployeeDelegationRequestRepo(WorkflowContext context)
        {
            _context = context;
        }

        public WfMasterRequest GetById(int id)
        {
            // Returns null when no master request has this code.
            return _context.Set<WfMasterRequest>()
                .Include(p => p.EmployeeDelegationRequestNavigations)
                .Include(p => p.EmployeeCodeNavigation)
                .Include(p => p.CreatedByNavigation)
                .Include(p => p.TrackCodeNavigation)
                .Include(p => p.WfRequestStatus)
                .Include(p => p.WfMasterRequestsSignatures)
                .FirstOrDefault(p => p.MasterRequestCode == id);
        }

        /// <summary>
        /// The master request with its delegation row, looked up by master request code.
        /// </summary>
        public WfMasterRequest GetEmployeeDelegationRequest(int id)
        {
            return _context.Set<WfMasterRequest>()
                .Include(p => p.EmployeeDelegationRequestNavigations)
                .FirstOrDefault(p => p.MasterRequestCode == id);
        }

        public void Add(EmployeeDelegationRequest entity)
        {
            // Stages an insert only.
            _context.Set<EmployeeDelegationRequest>().Add(entity);
        }

        public int GetMasterRequestCodeByDelegationId(int delegationId)
        {
            // Returns 0 when no delegation has this id.
            return _context.Set<EmployeeDelegationRequest>()
                .Where(p => p.DelegationId == delegationId)
                .Select(p => p.MasterRequestCode).FirstOrDefault();
        }

        public void Remove(EmployeeDelegationRequest entity)
        {
            // Stages a delete only.
            _context.Set<EmployeeDelegationRequest>().Remove(entity);
        }
    }
}
