/*
 * Repository for transfer request details, rows keyed by MasterRequestCode that extend a client
 * master request. The master request reads go through the shared workflow context. The write
 * members stage changes to the detail row only, and the caller saves.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.ClientRequests;
using DAL.Workflow.IRepositories.ClientRequests;
using DAL.Workflow.Models;
using DALTATO.ExtensionMethods;
using Microsoft.EntityFrameworkCore;
using System.Collections.Generic;
using System.Linq;

namespace DAL.Workflow.Repositories.ClientRequests
{
    /// <summary>
    /// Like the client master request repository, the writes return the change-tracker state of the
    /// row they touched.
    /// </summary>
    public class ClientTransferRequestRepo : IClientTransferRequestRepo
    {
        /// <summary>
        /// Injected and kept for the repository's lifetime; this class does not dispose it.
        /// </summary>
        private WorkflowContext _context;

        public ClientTransferRequestRepo(WorkflowContext context)
        {
            _context = context;
        }

        private DbSet<ClientTransferRequest> Details => _context.Set<ClientTransferRequest>();

        /// <summary>
        /// Client master requests that carry a transfer request, newest first.
        /// </summary>
        public List<WfClientMasterRequest> GetAll(RequestSearchModel search)
        {
            // Kept as a query so it is embedded as a subquery in GetAll, which restricts the
            // result to master requests with a transfer row.
            var codes = Details.Select(p => p.MasterRequestCode);
            // Same optional filters as the master repository's GetAll, except that there is no
            // request type filter. The department flags are OR-ed.
            return _context.Set<WfClientMasterRequest>().Include(p => p.WfClientMasterRequestsSignatures)
                .Where(p => codes.Contains(p.MasterRequestCode))
                .WhereIf(search.SrchMasterRequestCode.HasValue, p => p.MasterRequestCode == search.SrchMasterRequestCode)
                .WhereIf(search.SrchMainType.HasValue, p => p.MainType == search.SrchMainType)
                .WhereIf(search.SrchEmployeeId.HasValue, p => p.EmployeeCode == search.SrchEmployeeId)
                .WhereIf(search.SrchUserId.HasValue, p => p.CreatedBy == search.SrchUserId)
                .WhereIf(search.FromCreationDate.HasValue, p => p.CreationDate.Date >= search.FromCreationDate)
                .WhereIf(search.ToCreationDate.HasValue, p => p.CreationDate.Date <= search.ToCreationDate)
                .WhereIf(search.FromRequestDate.HasValue, p => p.RequestDate >= search.FromRequestDate)
                .WhereIf(search.ToRequestDate.HasValue, p => p.RequestDate <= search.ToRequestDate)
                .WhereIf(search.DeptPending || search.DeptAccepted || search.DeptRefused, p => (search.DeptPending && p.DepartmentApproval == 0)
                    || (search.DeptAccepted && p.DepartmentApproval == 1)
                    || (search.DeptRefused && p.DepartmentApproval == 2))
                .OrderByDescending(p => p.CreationDate)
                .ToList();
        }

        public WfClientMasterRequest GetById(int id)
        {
            return _context.Set<WfClientMasterRequest>().Include(p => p.WfClientMasterRequestsSignatures)
                .Include(p => p.WfClientMasterRequestsFiles)
                .Include(p => p.ParentRequestNavigation)
                .FirstOrDefault(p => p.MasterRequestCode == id);
        }

        public WfClientMasterRequest GetWithOutSigById(int id)
        {
            // Reads the master row alone, without signatures, files or parent.
            return _context.Set<WfClientMasterRequest>().FirstOrDefault(p => p.MasterRequestCode == id);
        }

        public string Add(ClientTransferRequest entity)
        {
            return Details.Add(entity).State.ToString();
        }

        public string Edit(ClientTransferRequest entity)
        {
            // Copies scalar values onto the tracked detail row, so only changed columns are
            // marked. Throws when the request has no transfer row, because Entry then receives
            // null.
            var entry = _context.Entry(Details.FirstOrDefault(p => p.MasterRequestCode == entity.MasterRequestCode));
            entry.CurrentValues.SetValues(entity);
            return entry.State.ToString();
        }

        /// <summary>
        /// Removes only the detail row of the master request.
        /// </summary>
        public string Remove(WfClientMasterRequest entity)
        {
            // First throws when no transfer row matches. The master request and its signatures and
            // files are not touched.
            return Details.Remove(Details.First(p => p.MasterRequestCode == entity.MasterRequestCode)).State.ToString();
        }
    }
}
