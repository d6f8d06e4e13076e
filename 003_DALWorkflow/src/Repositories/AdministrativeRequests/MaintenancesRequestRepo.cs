/*
 * Loads and stages maintenance request details on top of the shared master-request repository.
 * Reads wrap base master-request queries in IncludeDetails, so the detail row and its maintenance
 * type are loaded for the request and for its parent. Add, Edit and Remove only stage changes in
 * the shared context. IsRequestDuplicateByMaintenanceTypeAndRequestDate checks for another request
 * of the same type on the same day.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.AdministrativeRequests;
using DAL.Workflow.IRepositories.AdministrativeRequests;
using DAL.Workflow.Models;
using DALTATO.ExtensionMethods.Paging;
using Microsoft.EntityFrameworkCore;
using System;
using System.Linq;

namespace DAL.Workflow.Repositories.AdministrativeRequests
{
    /// <summary>
    /// Members hide the base ones with new, so the detail includes apply only to calls made through
    /// this class or its interface.
    /// </summary>
    public class MaintenancesRequestRepo : MasterRequestRepo, IMaintenancesRequestRepo
    {
        public MaintenancesRequestRepo(WorkflowContext context) : base(context)
        {
        }

        /// <summary>
        /// The base search, kept to requests that carry this detail themselves or on their parent.
        /// </summary>
        public new PagingResult<WfMasterRequest> GetAll(RequestSearchModel search)
        {
            // The parent test is translated to SQL, so requests with no parent are matched through
            // their own detail without error.
            return IncludeDetails(GetAll(search, p => p.MaintenancesRequestNavigations != null || p.ParentRequestNavigation.MaintenancesRequestNavigations != null)).ToPagingResult(search.PagingRequest);
        }

        public new WfMasterRequest GetById(int id)
        {
            // Returns null when no request has this id.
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

        public void Add(MaintenancesRequest entity)
        {
            _context.Set<MaintenancesRequest>().Add(entity);
        }

        public void Edit(MaintenancesRequest entity)
        {
            var row = _context.Set<MaintenancesRequest>().FirstOrDefault(p => p.MasterRequestCode == entity.MasterRequestCode);
            // Edit needs the stored row to exist. It overwrites all of that row's scalars with
            // entity's, matched by MasterRequestCode.
            _context.Entry(row).CurrentValues.SetValues(entity);
        }

        /// <summary>
        /// Removes only the detail row; the navigation must be loaded, as GetById does.
        /// </summary>
        public new void Remove(WfMasterRequest entity)
        {
            _context.Set<MaintenancesRequest>().Remove(entity.MaintenancesRequestNavigations);
        }

        /// <summary>
        /// True when another open, unrefused request has the same maintenance type on the same date.
        /// </summary>
        public bool IsRequestDuplicateByMaintenanceTypeAndRequestDate(int maintenanceTypeCode, DateTime requestDate, int? masterRequestCode)
        {
            // Not limited to one employee: any request of this type on that day counts. Dates
            // compare by day, so a request at 09:00 and one at 17:00 on the same date clash. Pass
            // the edited request's own code to leave it out; with null every request counts, and a
            // null Canceled counts as not canceled.
            return _context.Set<MaintenancesRequest>().Any(p => p.MaintenanceTypeCode == maintenanceTypeCode
                && p.WFMasterRequestsCodeNavigation.RequestDate.Date == requestDate.Date
                && p.WFMasterRequestsCodeNavigation.DepartmentApproval != 2
                && p.WFMasterRequestsCodeNavigation.Canceled != true
                && (!masterRequestCode.HasValue || p.MasterRequestCode != masterRequestCode));
        }

        private static IQueryable<WfMasterRequest> IncludeDetails(IQueryable<WfMasterRequest> query)
        {
            // The maintenance type is loaded with the detail, for the request and for its parent.
            return query
                .Include(p => p.MaintenancesRequestNavigations).ThenInclude(p => p.WFMaintenanceTypeCodeNavigation)
                .Include(p => p.ParentRequestNavigation).ThenInclude(p => p.MaintenancesRequestNavigations).ThenInclude(p => p.WFMaintenanceTypeCodeNavigation);
        }
    }
}
