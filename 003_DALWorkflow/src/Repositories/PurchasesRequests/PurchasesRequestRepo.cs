/*
 * Reads purchase requests, which are the detail of a WfMasterRequest, together with their lines in
 * PurchasesRequestDetail and their link to a consolidated request, and stages changes to them.
 * Reads wrap the inherited master-request queries with IncludeDetails. The selection query and the
 * duplicate check count only main requests (MainType 0) that are not canceled and not refused by
 * the department (DepartmentApproval 2). UpdateConslidatedPurchasesRequestCodeForPurchasesRequest
 * sets the link that ConslidatedPurchasesRequestRepo.Remove clears. Nothing here saves the
 * context.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.PurchasesRequests;
using DAL.Workflow.IRepositories.PurchasesRequests;
using DAL.Workflow.Models;
using DALTATO.ExtensionMethods.Paging;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DAL.Workflow.Repositories.PurchasesRequests
{
    public class PurchasesRequestRepo : MasterRequestRepo, IPurchasesRequestRepo
    {
        public PurchasesRequestRepo(WorkflowContext context) : base(context)
        {
        }

        private DbSet<PurchasesRequest> Details => _context.Set<PurchasesRequest>();

        /// <summary>
        /// new hides the inherited GetAll, so a call through a MasterRequestRepo reference returns
        /// rows without the PurchasesRequest detail.
        /// </summary>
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

        /// <summary>
        /// Open main requests that belong to no consolidation, or to the given one.
        /// </summary>
        public List<PurchasesRequest> GetNotConslidatedPurchasesRequests(int? conslidatedPurchasesRequestCode)
        {
            // Example: with code 7, the result holds unlinked rows plus rows linked to 7, so an
            // edited consolidation keeps its own members on offer. With null, only unlinked rows
            // come back. The test Canceled != true also lets through rows whose Canceled is null.
            return Details.Include(p => p.MasterRequestCodeNavigation)
                .Where(p => p.ConslidatedPurchasesRequestCode == null
                    || (conslidatedPurchasesRequestCode.HasValue && p.ConslidatedPurchasesRequestCode == conslidatedPurchasesRequestCode))
                .Where(p => p.MasterRequestCodeNavigation.MainType == 0
                    && p.MasterRequestCodeNavigation.Canceled != true
                    && p.MasterRequestCodeNavigation.DepartmentApproval != 2)
                .ToList();
        }

        public List<PurchasesRequestDetail> GetSummaryDetailsOfPurchasesRequests(List<int> purchasesRequestCodes)
        {
            // Returns the lines of several requests, ordered by PurchasesRequestCode so that each
            // request's lines sit together. An empty code list matches nothing.
            return _context.Set<PurchasesRequestDetail>()
                .Where(p => purchasesRequestCodes.Contains(p.PurchasesRequestCode))
                .OrderBy(p => p.PurchasesRequestCode)
                .ToList();
        }

        public bool ValidateDuplicateRequestByRequestDateAndCostCenter(int costCenterCode, DateTime requestDate, int? masterRequestCode = null)
        {
            // Dates are compared by .Date, so two requests on the same day at different times
            // clash. Passing masterRequestCode excludes that request: editing request 12 without
            // changing its cost center or day does not count it against itself.
            return Details.Any(p => p.CostCenterCode == costCenterCode
                && p.MasterRequestCodeNavigation.RequestDate.Date == requestDate.Date
                && (!masterRequestCode.HasValue || p.MasterRequestCode != masterRequestCode)
                && p.MasterRequestCodeNavigation.MainType == 0
                && p.MasterRequestCodeNavigation.Canceled != true
                && p.MasterRequestCodeNavigation.DepartmentApproval != 2);
        }

        public void Add(PurchasesRequest entity)
        {
            Details.Add(entity);
        }

        public void Edit(PurchasesRequest entity)
        {
            // The row is matched by master request code, and its PurchasesRequestCode is copied
            // into the entity so that SetValues keeps the row's key.
            var row = Details.FirstOrDefault(p => p.MasterRequestCode == entity.MasterRequestCode);
            entity.PurchasesRequestCode = row.PurchasesRequestCode;
            _context.Entry(row).CurrentValues.SetValues(entity);
        }

        /// <summary>
        /// Removes the detail row and its lines; the navigation must be loaded, as GetById does.
        /// </summary>
        public new void Remove(WfMasterRequest entity)
        {
            var code = entity.PurchasesRequest.PurchasesRequestCode;
            // The detail lines are removed first, then the PurchasesRequest row they reference.
            // The WfMasterRequest itself is not removed here.
            _context.Set<PurchasesRequestDetail>().RemoveRange(_context.Set<PurchasesRequestDetail>().Where(p => p.PurchasesRequestCode == code));
            Details.Remove(entity.PurchasesRequest);
        }

        public void UpdateConslidatedPurchasesRequestCodeForPurchasesRequest(List<int?> purchasesRequestCodes, int conslidatedPurchasesRequestCode)
        {
            // Matching rows are loaded and tracked, and only the link column is flagged on each
            // one. Codes with no matching row are skipped without notice.
            foreach (var row in Details.Where(p => purchasesRequestCodes.Contains(p.PurchasesRequestCode)).ToList())
            {
                row.ConslidatedPurchasesRequestCode = conslidatedPurchasesRequestCode;
                _context.Entry(row).Property(x => x.ConslidatedPurchasesRequestCode).IsModified = true;
            }
        }

        /// <summary>
        /// Loads the purchases request detail both of the request and of its
        /// ParentRequestNavigation.
        /// </summary>
        private static IQueryable<WfMasterRequest> IncludeDetails(IQueryable<WfMasterRequest> query)
        {
            return query
                .Include(p => p.PurchasesRequest)
                .Include(p => p.ParentRequestNavigation).ThenInclude(p => p.PurchasesRequest);
        }
    }
}
