/*
 * Social care requests are detail rows attached to master requests. The readers take the
 * master-request queries of MasterRequestRepo and add the social care detail and its type, and the
 * same for the parent request, before paging or taking the first row. The members marked new hide
 * the base ones only when called through this type; a call through a MasterRequestRepo reference
 * runs the base version. The validation methods count or sum an employee's other open requests of
 * one social care type through one shared filter.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.FinancialRequests;
using DAL.Workflow.IRepositories.FinancialRequests;
using DAL.Workflow.Models;
using DALTATO.ExtensionMethods.Paging;
using Microsoft.EntityFrameworkCore;
using System;
using System.Linq;

namespace DAL.Workflow.Repositories.FinancialRequests
{
    public class SocialCareRequestRepo : MasterRequestRepo, ISocialCareRequestRepo
    {
        public SocialCareRequestRepo(WorkflowContext context) : base(context)
        {
        }

        public new PagingResult<WfMasterRequest> GetAll(RequestSearchModel search)
        {
            // The includes are added before ToPagingResult, so the page's rows come back with
            // their details.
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

        public void Add(SocialCareRequest entity)
        {
            _context.Set<SocialCareRequest>().Add(entity);
        }

        public void Edit(SocialCareRequest entity)
        {
            // The row is found by MasterRequestCode and must exist; SetValues copies only its
            // scalar values.
            var row = _context.Set<SocialCareRequest>().FirstOrDefault(p => p.MasterRequestCode == entity.MasterRequestCode);
            _context.Entry(row).CurrentValues.SetValues(entity);
        }

        /// <summary>
        /// Removes only the detail row; the navigation must be loaded, as GetById does.
        /// </summary>
        public new void Remove(WfMasterRequest entity)
        {
            _context.Set<SocialCareRequest>().Remove(entity.SocialCareRequestNavigations);
        }

        public int ValidateDuplicateRequestByType(int? masterRequestCode, int employeeCode, int SocialCareTypeCode, int requestYear)
        {
            return OpenRequests(masterRequestCode, employeeCode, SocialCareTypeCode)
                .Count(p => p.StartBookingDate.Year == requestYear);
        }

        public double GetRequestSumCostForEmployee(int employeeCode, int? masterRequestCode, int socialCareTypeCode, int year)
        {
            // Only requests whose StartBookingDate falls in the given year are summed; ?? 0 turns
            // a null sum, as with no matching rows, into 0.
            return OpenRequests(masterRequestCode, employeeCode, socialCareTypeCode)
                .Where(p => p.StartBookingDate.Year == year)
                .Sum(p => p.Cost) ?? 0;
        }

        /// <summary>
        /// Overlap is inclusive: a booking ending on the day another starts counts.
        /// </summary>
        public int ValidateDuplicateRequestInBookingDate(int? masterRequestCode, int employeeCode, DateTime startBookingDate, DateTime endBookingDate, int socialCareTypeCode)
        {
            // An existing booking from day 1 to day 5 and a new one from day 5 to day 9 overlap
            // and count 1.
            return OpenRequests(masterRequestCode, employeeCode, socialCareTypeCode)
                .Count(p => p.StartBookingDate <= endBookingDate && p.EndBookingDate >= startBookingDate);
        }

        /// <summary>
        /// The employee's main, uncanceled, unrefused requests of the type, other than masterRequestCode.
        /// </summary>
        private IQueryable<SocialCareRequest> OpenRequests(int? masterRequestCode, int employeeCode, int socialCareTypeCode)
        {
            // Canceled != true also treats a null Canceled as not canceled.
            return _context.Set<SocialCareRequest>().Where(p => p.SocialCareTypeCode == socialCareTypeCode
                && p.MasterRequestCodeNavigation.EmployeeCode == employeeCode
                && (!masterRequestCode.HasValue || p.MasterRequestCode != masterRequestCode)
                && p.MasterRequestCodeNavigation.MainType == 0
                && p.MasterRequestCodeNavigation.Canceled != true
                && p.MasterRequestCodeNavigation.DepartmentApproval != 2);
        }

        private static IQueryable<WfMasterRequest> IncludeDetails(IQueryable<WfMasterRequest> query)
        {
            // The parent request comes with its own social care details and their types.
            return query
                .Include(p => p.SocialCareRequestNavigations).ThenInclude(p => p.SocialCareTypeCodeNavigation)
                .Include(p => p.ParentRequestNavigation).ThenInclude(p => p.SocialCareRequestNavigations).ThenInclude(p => p.SocialCareTypeCodeNavigation);
        }
    }
}
