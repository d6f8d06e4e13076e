/*
 * Loads and stages introduction letter request details on top of the shared master-request
 * repository. Reads wrap base master-request queries in IncludeDetails, which loads the letter
 * detail with its letter type and authority for the request and for its parent. Add, Edit and
 * Remove only stage changes in the shared context. Two methods return the full letter type and
 * letter authority tables, and CheckValidateDuplicateRequest lists the employee's clashing
 * requests.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.AdministrativeRequests;
using DAL.Workflow.IRepositories.AdministrativeRequests;
using DAL.Workflow.Models;
using DALTATO.ExtensionMethods.Paging;
using Microsoft.EntityFrameworkCore;
using DAL.Workflow.Entities.BasicData;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DAL.Workflow.Repositories.AdministrativeRequests
{
    /// <summary>
    /// Members hide the base ones with new; a call through a MasterRequestRepo reference gets the
    /// base reads without the letter includes.
    /// </summary>
    public class IntroductionletterRequestRepo : MasterRequestRepo, IIntroductionletterRequestRepo
    {
        public IntroductionletterRequestRepo(WorkflowContext context) : base(context)
        {
        }

        /// <summary>
        /// The base search, kept to requests that carry this detail themselves or on their parent.
        /// </summary>
        public new PagingResult<WfMasterRequest> GetAll(RequestSearchModel search)
        {
            // The parent test runs in SQL, so a request without a parent can still match through
            // its own letter.
            return IncludeDetails(GetAll(search, p => p.IntroductionletterRequest != null || p.ParentRequestNavigation.IntroductionletterRequest != null)).ToPagingResult(search.PagingRequest);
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

        public void Add(IntroductionletterRequest entity)
        {
            // Stages an insert only; nothing is saved here.
            _context.Set<IntroductionletterRequest>().Add(entity);
        }

        public void Edit(IntroductionletterRequest entity)
        {
            var row = _context.Set<IntroductionletterRequest>().FirstOrDefault(p => p.MasterRequestCode == entity.MasterRequestCode);
            // A row with the same MasterRequestCode must already be stored; every scalar of entity
            // is copied onto it.
            _context.Entry(row).CurrentValues.SetValues(entity);
        }

        /// <summary>
        /// Removes only the detail row; the navigation must be loaded, as GetById does.
        /// </summary>
        public new void Remove(WfMasterRequest entity)
        {
            _context.Set<IntroductionletterRequest>().Remove(entity.IntroductionletterRequest);
        }

        public List<LetterType> GetletterTypes()
        {
            // Both lookup methods load their whole table, unfiltered.
            return _context.Set<LetterType>().ToList();
        }

        public List<LetterAuthority> GetLetterAuthorities()
        {
            return _context.Set<LetterAuthority>().ToList();
        }

        /// <summary>
        /// Open, unrefused letter requests of the employee with the same letter type on the same date.
        /// </summary>
        public List<WfMasterRequest> CheckValidateDuplicateRequest(int employeeCode, int letterTypeCode, DateTime? requestDate, int? ExecludedMasterRequestCode = null)
        {
            // With no requestDate every date matches; otherwise only the day is compared, so 09:00
            // and 16:30 on the same date clash. Passing the edited request's own code as the
            // excluded code keeps it from matching itself. A null Canceled counts as not canceled.
            return _context.Set<WfMasterRequest>()
                .Where(p => p.EmployeeCode == employeeCode && p.MainType == 0
                    && p.IntroductionletterRequest.LetterTypeCode == letterTypeCode
                    && p.DepartmentApproval != 2 && p.Canceled != true
                    && (!requestDate.HasValue || p.RequestDate.Date == requestDate.Value.Date)
                    && (!ExecludedMasterRequestCode.HasValue || p.MasterRequestCode != ExecludedMasterRequestCode))
                .ToList();
        }

        private static IQueryable<WfMasterRequest> IncludeDetails(IQueryable<WfMasterRequest> query)
        {
            // The letter detail is included twice so that two ThenInclude branches load both its
            // letter type and its authority. The parent gets the same pair.
            return query
                .Include(p => p.IntroductionletterRequest).ThenInclude(p => p.letterTypeCodeNavigation)
                .Include(p => p.IntroductionletterRequest).ThenInclude(p => p.AuthorityCodeNavigation)
                .Include(p => p.ParentRequestNavigation).ThenInclude(p => p.IntroductionletterRequest).ThenInclude(p => p.letterTypeCodeNavigation)
                .Include(p => p.ParentRequestNavigation).ThenInclude(p => p.IntroductionletterRequest).ThenInclude(p => p.AuthorityCodeNavigation);
        }
    }
}
