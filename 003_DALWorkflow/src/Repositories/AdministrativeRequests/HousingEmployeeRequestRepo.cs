/*
 * Loads and stages employee housing request details on top of the shared master-request
 * repository. Reads wrap base master-request queries in IncludeDetails, so the housing row is
 * loaded for the request and for its parent. Add, Edit and Remove only stage changes in the shared
 * context. CheckHaveAnySignatureDoneAndNotCanceled asks the signature table whether the request's
 * workflow has started deciding.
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
    public class HousingEmployeeRequestRepo : MasterRequestRepo, IHousingEmployeeRequestRepo
    {
        public HousingEmployeeRequestRepo(WorkflowContext context) : base(context)
        {
        }

        /// <summary>
        /// The base search, kept to requests that carry this detail themselves or on their parent.
        /// </summary>
        public new PagingResult<WfMasterRequest> GetAll(RequestSearchModel search)
        {
            // The parent test runs in SQL, so requests without a parent raise no error and can
            // still match through their own detail.
            return IncludeDetails(GetAll(search, p => p.HousingEmployeeRequestNavigations != null || p.ParentRequestNavigation.HousingEmployeeRequestNavigations != null)).ToPagingResult(search.PagingRequest);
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

        public void Add(HousingEmployeeRequest entity)
        {
            _context.Set<HousingEmployeeRequest>().Add(entity);
        }

        public void Edit(HousingEmployeeRequest entity)
        {
            var row = _context.Set<HousingEmployeeRequest>().FirstOrDefault(p => p.MasterRequestCode == entity.MasterRequestCode);
            // The stored row must exist before Edit is called. It takes all scalar values of
            // entity, matched by MasterRequestCode.
            _context.Entry(row).CurrentValues.SetValues(entity);
        }

        /// <summary>
        /// Removes only the detail row; the navigation must be loaded, as GetById does.
        /// </summary>
        public new void Remove(WfMasterRequest entity)
        {
            _context.Set<HousingEmployeeRequest>().Remove(entity.HousingEmployeeRequestNavigations);
        }

        /// <summary>
        /// A signature counts once it is approved or refused (Approved 1 or 2) on a request that
        /// is not canceled.
        /// </summary>
        public bool CheckHaveAnySignatureDoneAndNotCanceled(int masterRequestCode)
        {
            // Canceled != true also lets through a null Canceled, which is treated as not
            // canceled. Example: a single signature with Approved 0 gives false, while one with
            // Approved 2 on a request whose Canceled is null gives true.
            return _context.Set<WfMasterRequestsSignature>().Any(p => p.MasterRequestCode == masterRequestCode
                && (p.Approved == 1 || p.Approved == 2) && p.MasterRequestCodeNavigation.Canceled != true);
        }

        private static IQueryable<WfMasterRequest> IncludeDetails(IQueryable<WfMasterRequest> query)
        {
            return query
                .Include(p => p.HousingEmployeeRequestNavigations)
                .Include(p => p.ParentRequestNavigation).ThenInclude(p => p.HousingEmployeeRequestNavigations);
        }
    }
}
