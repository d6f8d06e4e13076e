/*
 * Looks up research-profile detail rows of academic requests and checks them against their master
 * requests. Paged search passes a predicate on ResearchProfileTypeCode to the inherited
 * GetRequestsByDetail. The other two methods first build an unexecuted query of master request
 * codes from WfMasterRequests, then test the inherited Details rows against it through
 * MasterRequestCode. Both keep only masters with MainType 0 that are not refused
 * (DepartmentApproval 2) and not canceled.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.Academic;
using DAL.Workflow.IRepositories.Academic;
using DAL.Workflow.Models;
using DALTATO.ExtensionMethods.Paging;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DAL.Workflow.Repositories.Academic
{
    public class AcademicResearchProfileRepo : AcademicRequestRepo<Academic_ResearchProfile>, IAcademicResearchProfileRepo
    {
        public AcademicResearchProfileRepo(WorkflowContext context) : base(context)
        {
        }

        public PagingResult<WfMasterRequest> GetByReserchType(RequestSearchModel search, int researchProfileTypeCode)
        {
            return GetRequestsByDetail(search, p => p.ResearchProfileTypeCode == researchProfileTypeCode);
        }

        /// <summary>
        /// The employee's open (not refused, not canceled) profile requests of the type made in the
        /// same year as requestDate.
        /// </summary>
        public List<Academic_ResearchProfile> GetEmployeeAcademicResearchProfileRequests(int employeeCode, int researchProfileTypeCode, DateTime requestDate, int? ExecludedMasterRequestCode = null)
        {
            // ExecludedMasterRequestCode lets a request that is being edited leave itself out;
            // when it is null, every matching master counts.
            var masters = _context.WfMasterRequests
                .Where(p => p.EmployeeCode == employeeCode && p.MainType == 0 && p.DepartmentApproval != 2 && p.Canceled != true)
                .Where(p => p.RequestDate.Year == requestDate.Year)
                .Where(p => !ExecludedMasterRequestCode.HasValue || p.MasterRequestCode != ExecludedMasterRequestCode)
                .Select(p => p.MasterRequestCode);
            return Details.Where(p => p.ResearchProfileTypeCode == researchProfileTypeCode && masters.Contains(p.MasterRequestCode)).ToList();
        }

        public bool CheckDuplicateRequest(int? masterRequestCode, int requestTypeCode, int? employeeCode, DateTime? requestDate, int researchProfileTypeCode)
        {
            // Only the date part is compared, so two requests made at different times on the same
            // day match.
            DateTime? date = requestDate?.Date;
            var masters = _context.WfMasterRequests
                .Where(p => p.RequestTypeCode == requestTypeCode && p.EmployeeCode == employeeCode && p.RequestDate.Date == date)
                .Where(p => p.MainType == 0 && p.DepartmentApproval != 2 && p.Canceled != true)
                .Where(p => !masterRequestCode.HasValue || p.MasterRequestCode != masterRequestCode)
                .Select(p => p.MasterRequestCode);
            // True as soon as one detail row of the same profile type belongs to such a master;
            // the masterRequestCode passed in is skipped so a request never collides with itself.
            return Details.Any(p => p.ResearchProfileTypeCode == researchProfileTypeCode && masters.Contains(p.MasterRequestCode));
        }
    }
}
