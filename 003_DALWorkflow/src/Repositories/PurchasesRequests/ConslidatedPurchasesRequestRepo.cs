/*
 * Reads and edits the consolidated purchases request detail that hangs off a WfMasterRequest, and
 * the links from purchase requests to a consolidation. Each read wraps a master-request query from
 * the inherited members with IncludeDetails, then pages it or takes the first match. Write methods
 * only stage changes on the inherited _context, and none of them saves.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.PurchasesRequests;
using DAL.Workflow.IRepositories.PurchasesRequests;
using DAL.Workflow.Models;
using DALTATO.ExtensionMethods;
using DALTATO.ExtensionMethods.Paging;
using Microsoft.EntityFrameworkCore;
using System.Collections.Generic;
using System.Linq;

namespace DAL.Workflow.Repositories.PurchasesRequests
{
    public class ConslidatedPurchasesRequestRepo : MasterRequestRepo, IConslidatedPurchasesRequestRepo
    {
        public ConslidatedPurchasesRequestRepo(WorkflowContext context) : base(context)
        {
        }

        private DbSet<ConslidatedPurchasesRequest> Details => _context.Set<ConslidatedPurchasesRequest>();

        /// <summary>
        /// new hides the inherited GetAll, so a call made through a MasterRequestRepo reference
        /// runs the base version without these includes. The includes are added before paging, so
        /// every row on the page carries its details.
        /// </summary>
        public new PagingResult<WfMasterRequest> GetAll(RequestSearchModel search)
        {
            return IncludeDetails(base.GetAll(search)).ToPagingResult(search.PagingRequest);
        }

        public new WfMasterRequest GetById(int id)
        {
            return IncludeDetails(GetMasterRequestById(id)).FirstOrDefault();
        }

        public List<WfMasterRequest> GetConslidatedPurchasesRequests(int? conslidatedPurchasesRequestCode)
        {
            // Only master requests that have a consolidation detail are kept. WhereIf ties the
            // code filter to conslidatedPurchasesRequestCode.HasValue.
            return IncludeDetails(_context.Set<WfMasterRequest>())
                .Where(p => p.ConslidatedPurchasesRequest != null)
                .WhereIf(conslidatedPurchasesRequestCode.HasValue, p => p.ConslidatedPurchasesRequest.ConslidatedPurchasesRequestCode == conslidatedPurchasesRequestCode)
                .ToList();
        }

        public new WfMasterRequest GetDetails(int id)
        {
            return IncludeDetails(base.GetDetails(id)).FirstOrDefault();
        }

        public WfMasterRequest GetWithOutSigById(int id)
        {
            return IncludeDetails(GetMasterRequestWithOutSigById(id)).FirstOrDefault();
        }

        /// <summary>
        /// Example: with codes [5, 6], where request 6 is linked to consolidation 9, a call with no
        /// code returns true. A call with code 9, as when editing consolidation 9, returns false,
        /// because links to 9 are excluded. If request 5 were linked to consolidation 4, that call
        /// would still return true.
        /// </summary>
        public bool ValidatePurchasesRequestHasConslidatedPurchasesRequestBefore(List<int?> masterRequestCodes, int? conslidatedPurchasesRequestCode = null)
        {
            return _context.Set<PurchasesRequest>().Any(p => masterRequestCodes.Contains(p.MasterRequestCode)
                && p.ConslidatedPurchasesRequestCode != null
                && (!conslidatedPurchasesRequestCode.HasValue || p.ConslidatedPurchasesRequestCode != conslidatedPurchasesRequestCode));
        }

        public void Add(ConslidatedPurchasesRequest entity)
        {
            Details.Add(entity);
        }

        public void Edit(ConslidatedPurchasesRequest entity)
        {
            // The tracked row is found by master request code. The entity then takes that row's
            // ConslidatedPurchasesRequestCode, so SetValues keeps the row's key rather than
            // whatever value the incoming entity carries.
            var row = Details.FirstOrDefault(p => p.MasterRequestCode == entity.MasterRequestCode);
            entity.ConslidatedPurchasesRequestCode = row.ConslidatedPurchasesRequestCode;
            _context.Entry(row).CurrentValues.SetValues(entity);
        }

        /// <summary>
        /// Frees the grouped purchase requests and removes the detail row; the navigation must be
        /// loaded, as GetById does.
        /// </summary>
        public new void Remove(WfMasterRequest entity)
        {
            var code = entity.ConslidatedPurchasesRequest.ConslidatedPurchasesRequestCode;
            // Purchase requests that point at this consolidation are unlinked before the detail
            // row is removed. This leaves none of them referencing the deleted row, and
            // GetNotConslidatedPurchasesRequests can offer them again because their code is null.
            // The WfMasterRequest row itself is not removed here.
            foreach (var row in _context.Set<PurchasesRequest>().Where(p => p.ConslidatedPurchasesRequestCode == code).ToList())
                row.ConslidatedPurchasesRequestCode = null;
            Details.Remove(entity.ConslidatedPurchasesRequest);
        }

        /// <summary>
        /// The id is the master request code of the consolidated request.
        /// </summary>
        public void UpdateHasPurchasesOrder(int id, bool hasPurchasesOrder)
        {
            var row = Details.FirstOrDefault(p => p.MasterRequestCode == id);
            row.HasPurchasesOrder = hasPurchasesOrder;
            // Only the HasPurchasesOrder column is flagged for update.
            _context.Entry(row).Property(x => x.HasPurchasesOrder).IsModified = true;
        }

        /// <summary>
        /// Loads the consolidation detail both of the request and of its ParentRequestNavigation.
        /// Because the method is static and takes any WfMasterRequest query, the base queries can
        /// be passed to it as well.
        /// </summary>
        private static IQueryable<WfMasterRequest> IncludeDetails(IQueryable<WfMasterRequest> query)
        {
            return query
                .Include(p => p.ConslidatedPurchasesRequest)
                .Include(p => p.ParentRequestNavigation).ThenInclude(p => p.ConslidatedPurchasesRequest);
        }
    }
}
