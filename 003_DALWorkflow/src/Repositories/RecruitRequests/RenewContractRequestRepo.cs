/*
 * Data access for contract-renewal requests, built on MasterRequestRepo. The reads wrap the base
 * master-request queries with IncludeDetails, so each request comes with its renewal row and
 * contract, and the parent request with its own. Add, Edit, Remove and RenewContractDocumented
 * only stage changes, which the caller must save.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.RecruitRequests;
using DAL.Workflow.IRepositories.RecruitRequests;
using DAL.Workflow.Models;
using DALTATO.ExtensionMethods.Paging;
using Microsoft.EntityFrameworkCore;
using System.Linq;

namespace DAL.Workflow.Repositories.RecruitRequests
{
    public class RenewContractRequestRepo : MasterRequestRepo, IRenewContractRequestRepo
    {
        public RenewContractRequestRepo(WorkflowContext context) : base(context)
        {
        }

        public new PagingResult<WfMasterRequest> GetAll(RequestSearchModel search)
        {
            return IncludeDetails(base.GetAll(search)).ToPagingResult(search.PagingRequest);
        }

        public new WfMasterRequest GetById(int id)
        {
            return IncludeDetails(GetMasterRequestById(id)).FirstOrDefault();
        }

        public new WfMasterRequest GetDetails(int id)
        {
            return IncludeDetails(base.GetDetails(id)).FirstOrDefault();
        }

        public WfMasterRequest GetWithOutSigById(int id)
        {
            return IncludeDetails(GetMasterRequestWithOutSigById(id)).FirstOrDefault();
        }

        public void Add(RenewContractRequest entity)
        {
            _context.Set<RenewContractRequest>().Add(entity);
        }

        public void Edit(RenewContractRequest entity)
        {
            var row = _context.Set<RenewContractRequest>().FirstOrDefault(p => p.MasterRequestCode == entity.MasterRequestCode);
            // Copies scalar values onto the tracked row; a renewal row with that MasterRequestCode
            // must already exist.
            _context.Entry(row).CurrentValues.SetValues(entity);
        }

        /// <summary>
        /// Removes only the detail row; the navigation must be loaded, as GetById does.
        /// </summary>
        public new void Remove(WfMasterRequest entity)
        {
            _context.Set<RenewContractRequest>().Remove(entity.RenewContractRequestNavigations);
        }

        public void RenewContractDocumented(int masterRequestCode)
        {
            var row = _context.Set<RenewContractRequest>().FirstOrDefault(p => p.MasterRequestCode == masterRequestCode);
            row.IsDocumented = true;
            // Only IsDocumented is flagged as modified, so a save writes that one column and sets
            // it to true even if it already was.
            _context.Entry(row).Property(x => x.IsDocumented).IsModified = true;
        }

        private static IQueryable<WfMasterRequest> IncludeDetails(IQueryable<WfMasterRequest> query)
        {
            // The parent request's renewal row is loaded with its contract too, so both requests
            // come back from one query.
            return query
                .Include(p => p.RenewContractRequestNavigations).ThenInclude(p => p.ContractNavigation)
                .Include(p => p.ParentRequestNavigation).ThenInclude(p => p.RenewContractRequestNavigations).ThenInclude(p => p.ContractNavigation);
        }
    }
}
