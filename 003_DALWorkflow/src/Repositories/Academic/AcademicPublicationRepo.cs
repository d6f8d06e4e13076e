/*
 * Repository for publication requests, built on the shared academic request queries. It filters
 * requests by publication type and lists an employee's approved requests, unpaged. It also counts
 * and totals the employee's approved publications. Approved means MainType 0, DepartmentApproval 1
 * and Canceled not true, so a null Canceled counts as not canceled.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.Academic;
using DAL.Workflow.IRepositories.Academic;
using DAL.Workflow.Models;
using DALTATO.ExtensionMethods;
using DALTATO.ExtensionMethods.Paging;
using Microsoft.EntityFrameworkCore;
using System.Collections.Generic;
using System.Linq;

namespace DAL.Workflow.Repositories.Academic
{
    public class AcademicPublicationRepo : AcademicRequestRepo<Academic_Publication>, IAcademicPublicationRepo
    {
        public AcademicPublicationRepo(WorkflowContext context) : base(context)
        {
        }

        public PagingResult<WfMasterRequest> GetByPublicationType(RequestSearchModel search, int publicationType)
        {
            return GetRequestsByDetail(search, p => p.PublicationTypeCode == publicationType);
        }

        /// <summary>
        /// Returns the full list, newest RequestDate first, with status and employee loaded.
        /// Because it starts from Requests, cancel requests of a publication still qualify if they
        /// match the approval filter themselves.
        /// </summary>
        public List<WfMasterRequest> GetApprovedPublicationRequestByEmpCode(RequestSearchModel search)
        {
            return Requests(Details)
                .Include(p => p.WfRequestStatus)
                .Include(p => p.EmployeeCodeNavigation)
                .Where(p => p.EmployeeCode == search.SrchEmployeeId && p.MainType == 0 && p.DepartmentApproval == 1 && p.Canceled != true)
                .WhereIf(search.FromRequestDate.HasValue, p => p.RequestDate >= search.FromRequestDate)
                .WhereIf(search.ToRequestDate.HasValue, p => p.RequestDate <= search.ToRequestDate)
                .OrderByDescending(p => p.RequestDate)
                .ToList();
        }

        public int GetPublicationsCountByPublicationType(int employeeCode, PublicationType publicationType)
        {
            return ApprovedPublications(employeeCode).Count(p => p.PublicationTypeCode == (int)publicationType);
        }

        public double GetSumImpactFactor(int employeeCode)
        {
            // Nulls are skipped by the sum, and an employee with no approved publications gets 0.
            // For example, impact factors 2.5, null and 1.0 give 3.5.
            return ApprovedPublications(employeeCode).Sum(p => p.ImpactFactor) ?? 0;
        }

        /// <summary>
        /// Publications of the employee's approved, not canceled main requests.
        /// </summary>
        private IQueryable<Academic_Publication> ApprovedPublications(int employeeCode)
        {
            // Left unexecuted, so it becomes a subquery, and a Count or Sum built on it runs as
            // one database query. Only detail rows tied directly to a qualifying master count;
            // cancel requests have none.
            var masters = _context.WfMasterRequests
                .Where(p => p.EmployeeCode == employeeCode && p.MainType == 0 && p.DepartmentApproval == 1 && p.Canceled != true)
                .Select(p => p.MasterRequestCode);
            return Details.Where(p => masters.Contains(p.MasterRequestCode));
        }
    }
}
