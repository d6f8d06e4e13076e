/*
 * Reads and writes the single vehicle detail row of master requests. Reads wrap the base
 * MasterRequestRepo queries in IncludeDetails, which loads the vehicle row with its direction and
 * vehicle type lookups, both on the request and on its parent. Writes stage changes on the shared
 * context's VehiclesRequest set without saving them.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.AdministrativeRequests;
using DAL.Workflow.IRepositories.AdministrativeRequests;
using DAL.Workflow.Models;
using DALTATO.ExtensionMethods.Paging;
using Microsoft.EntityFrameworkCore;
using System.Linq;

namespace DAL.Workflow.Repositories.AdministrativeRequests
{
    public class VehicleRequestRepo : MasterRequestRepo, IVehicleRequestRepo
    {
        public VehicleRequestRepo(WorkflowContext context) : base(context)
        {
        }

        /// <summary>
        /// The base search, kept to requests that carry this detail themselves or on their parent.
        /// </summary>
        public new PagingResult<WfMasterRequest> GetAll(RequestSearchModel search)
        {
            // The vehicle navigation is a single reference here, so the test checks whether the
            // request or its parent has a vehicle row.
            return IncludeDetails(GetAll(search, p => p.VehiclesRequestNavigations != null || p.ParentRequestNavigation.VehiclesRequestNavigations != null)).ToPagingResult(search.PagingRequest);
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

        public void Add(VehiclesRequest entity)
        {
            _context.Set<VehiclesRequest>().Add(entity);
        }

        public void Edit(VehiclesRequest entity)
        {
            // Matched by master request code, so one vehicle row per request is expected, and it
            // must already be stored. SetValues copies only scalar values.
            var row = _context.Set<VehiclesRequest>().FirstOrDefault(p => p.MasterRequestCode == entity.MasterRequestCode);
            _context.Entry(row).CurrentValues.SetValues(entity);
        }

        /// <summary>
        /// Removes only the detail row; the navigation must be loaded, as GetById does.
        /// </summary>
        public new void Remove(WfMasterRequest entity)
        {
            _context.Set<VehiclesRequest>().Remove(entity.VehiclesRequestNavigations);
        }

        private static IQueryable<WfMasterRequest> IncludeDetails(IQueryable<WfMasterRequest> query)
        {
            // Each path restarts from the root because a ThenInclude chain follows only one
            // branch: two lookups on two levels need four chains.
            return query
                .Include(p => p.VehiclesRequestNavigations).ThenInclude(p => p.DirectionCodeNavigation)
                .Include(p => p.VehiclesRequestNavigations).ThenInclude(p => p.VehicleTypeCodeNavigation)
                .Include(p => p.ParentRequestNavigation).ThenInclude(p => p.VehiclesRequestNavigations).ThenInclude(p => p.DirectionCodeNavigation)
                .Include(p => p.ParentRequestNavigation).ThenInclude(p => p.VehiclesRequestNavigations).ThenInclude(p => p.VehicleTypeCodeNavigation);
        }
    }
}
