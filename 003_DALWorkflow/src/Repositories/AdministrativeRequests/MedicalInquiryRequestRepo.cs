/*
 * Repository for the medical inquiry detail of a workflow master request. Reads reuse the base
 * MasterRequestRepo query builders, pass the resulting IQueryable through IncludeDetails so the
 * detail and the parent request's detail load with it, then take one row or a page. Add, Edit and
 * Remove only change tracked state on the shared WorkflowContext, and no method here saves. The
 * two Check methods are standalone queries used to validate a request.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.AdministrativeRequests;
using DAL.Workflow.IRepositories.AdministrativeRequests;
using DAL.Workflow.Models;
using DALTATO.ExtensionMethods.Paging;
using Microsoft.EntityFrameworkCore;
using DALTATO.ExtensionMethods;
using System;
using System.Linq;

namespace DAL.Workflow.Repositories.AdministrativeRequests
{
    public class MedicalInquiryRequestRepo : MasterRequestRepo, IMedicalInquiryRequestRepo
    {
        public MedicalInquiryRequestRepo(WorkflowContext context) : base(context)
        {
        }

        /// <summary>
        /// The base search, kept to requests that carry this detail themselves or on their parent.
        /// </summary>
        public new PagingResult<WfMasterRequest> GetAll(RequestSearchModel search)
        {
            // The includes come before ToPagingResult, so each row on the page arrives with both
            // detail navigations loaded. These members are declared with new, so they hide the
            // base ones rather than override them: a caller holding a MasterRequestRepo reference
            // reaches the base methods.
            return IncludeDetails(GetAll(search, p => p.MedicalInquiryRequest != null || p.ParentRequestNavigation.MedicalInquiryRequest != null)).ToPagingResult(search.PagingRequest);
        }

        public new WfMasterRequest GetById(int id)
        {
            // FirstOrDefault yields null when no request has this id.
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

        public void Add(MedicalInquiryRequest entity)
        {
            _context.Set<MedicalInquiryRequest>().Add(entity);
        }

        public void Edit(MedicalInquiryRequest entity)
        {
            // The detail row for entity.MasterRequestCode must already exist. SetValues copies the
            // entity's scalar properties onto the tracked row, so only values that differ are
            // marked modified; navigations are not copied.
            var row = _context.Set<MedicalInquiryRequest>().FirstOrDefault(p => p.MasterRequestCode == entity.MasterRequestCode);
            _context.Entry(row).CurrentValues.SetValues(entity);
        }

        /// <summary>
        /// Removes only the detail row; the navigation must be loaded, as GetById does.
        /// </summary>
        public new void Remove(WfMasterRequest entity)
        {
            _context.Set<MedicalInquiryRequest>().Remove(entity.MedicalInquiryRequest);
        }

        /// <summary>
        /// True when the employee has no other open, unrefused medical inquiry in the month of requestDate.
        /// </summary>
        public bool CheckValidateNumberOfRequestedPerMonth(int employeeCode, DateTime requestDate, int? ExecludedMasterRequestCode = null)
        {
            // Requests with DepartmentApproval 2 do not count, and a Canceled value of null counts
            // as not canceled. Passing the code of the request being edited stops it counting
            // against itself; with null, every matching request counts.
            return !_context.Set<MedicalInquiryRequest>().Any(p => p.MasterRequestCodeNavigation.EmployeeCode == employeeCode
                && p.MasterRequestCodeNavigation.RequestDate.Year == requestDate.Year
                && p.MasterRequestCodeNavigation.RequestDate.Month == requestDate.Month
                && p.MasterRequestCodeNavigation.DepartmentApproval != 2
                && p.MasterRequestCodeNavigation.Canceled != true
                && (!ExecludedMasterRequestCode.HasValue || p.MasterRequestCode != ExecludedMasterRequestCode));
        }

        /// <summary>
        /// True when fromDate and toDate fall in the same financial-effects month, which moves to the
        /// next month from the WFStartPeriodTransaction day on (when that day is 20 or later).
        /// </summary>
        public bool CheckValidateRequestDateDependentOnFinancialEffectsMonth(DateTime fromDate, DateTime? toDate)
        {
            // Without an end date there is no second month to compare, so the range is accepted.
            if (!toDate.HasValue)
                return true;
            var value = _context.GetSqlQueryScalar(string.Format(ConfigParametersKeys.QueryGetConfigParameterValueByKey, ConfigParametersKeys.WFStartPeriodTransaction));
            // A missing, DB null or empty setting becomes 0. FinancialMonth treats that as no
            // shift because it is below 20. Non-numeric text makes Convert.ToInt32 throw.
            int startDay = value == null || value == DBNull.Value || string.IsNullOrEmpty(value.ToString()) ? 0 : Convert.ToInt32(value);
            // Example with startDay 25: fromDate on 26 March maps to 1 April and toDate on 10
            // April maps to 1 April, so the result is true. With startDay 10 neither date shifts,
            // the calendar months differ, and the result is false.
            return FinancialMonth(fromDate, startDay) == FinancialMonth(toDate.Value, startDay);
        }

        private static DateTime FinancialMonth(DateTime date, int startDay)
        {
            var month = new DateTime(date.Year, date.Month, 1);
            // Returning the first day of the month leaves only year and month to compare. A date
            // on or after startDay moves to the next month, and AddMonths carries December into
            // January of the following year.
            return startDay >= 20 && date.Day >= startDay ? month.AddMonths(1) : month;
        }

        private static IQueryable<WfMasterRequest> IncludeDetails(IQueryable<WfMasterRequest> query)
        {
            // The parent is loaded with its own detail, so rows matched by the parent branch of
            // the GetAll filter have that detail to show.
            return query
                .Include(p => p.MedicalInquiryRequest)
                .Include(p => p.ParentRequestNavigation).ThenInclude(p => p.MedicalInquiryRequest);
        }
    }
}
