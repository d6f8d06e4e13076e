/*
 * Repository for the new section or department detail of a workflow master request. Reads reuse
 * the base MasterRequestRepo queries and pass them through IncludeDetails, so the detail and the
 * parent request's detail are loaded before one row or a page is taken. Add, Edit and Remove only
 * change tracked state on the WorkflowContext, and nothing here saves.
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
    public class NewSectionDepartRequestRepo : MasterRequestRepo, INewSectionDepartRequestRepo
    {
        public NewSectionDepartRequestRepo(WorkflowContext context) : base(context)
        {
        }

        /// <summary>
        /// The base search, kept to requests that carry this detail themselves or on their parent.
        /// </summary>
        public new PagingResult<WfMasterRequest> GetAll(RequestSearchModel search)
        {
            // The includes are applied before paging. The members declared with new hide the base
            // ones; they do not override them.
            return IncludeDetails(GetAll(search, p => p.NewSectionDepartRequest != null || p.ParentRequestNavigation.NewSectionDepartRequest != null)).ToPagingResult(search.PagingRequest);
        }

        public new WfMasterRequest GetById(int id)
        {
            // Null when no request has this id.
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

        public void Add(NewSectionDepartRequest entity)
        {
            _context.Set<NewSectionDepartRequest>().Add(entity);
        }

        public void Edit(NewSectionDepartRequest entity)
        {
            // The row for entity.MasterRequestCode must already exist. SetValues copies only
            // scalar values onto it, marking just the changed ones modified.
            var row = _context.Set<NewSectionDepartRequest>().FirstOrDefault(p => p.MasterRequestCode == entity.MasterRequestCode);
            _context.Entry(row).CurrentValues.SetValues(entity);
        }

        /// <summary>
        /// Removes only the detail row; the navigation must be loaded, as GetById does.
        /// </summary>
        public new void Remove(WfMasterRequest entity)
        {
            _context.Set<NewSectionDepartRequest>().Remove(entity.NewSectionDepartRequest);
        }

        private static IQueryable<WfMasterRequest> IncludeDetails(IQueryable<WfMasterRequest> query)
        {
            // The parent is loaded with its own detail to match the parent branch of the GetAll
            // filter.
            return query
                .Include(p => p.NewSectionDepartRequest)
                .Include(p => p.ParentRequestNavigation).ThenInclude(p => p.NewSectionDepartRequest);
        }
    }
}
