/*
 * Residence-request repository on MasterRequestRepo. Like the other detail repositories, it wraps
 * the base master-request reads in IncludeDetails, which here loads the residence detail with its
 * type, the requesting employee with EmployeesExtend, and the parent's detail with its type. It
 * also serves lookups used around residence requests: employees that already hold a pending
 * request of a given type, the employees linked to a security user, divisions by code, and
 * signature files of earlier steps. Writes are staged on the context and not saved here.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.AdministrativeRequests;
using DAL.Workflow.IRepositories.AdministrativeRequests;
using DAL.Workflow.Models;
using DALTATO.ExtensionMethods.Paging;
using Microsoft.EntityFrameworkCore;
using System.Collections.Generic;
using System.Linq;

namespace DAL.Workflow.Repositories.AdministrativeRequests
{
    public class ResidenceRequestRepo : MasterRequestRepo, IResidenceRequestRepo
    {
        public ResidenceRequestRepo(WorkflowContext context) : base(context)
        {
        }

        /// <summary>
        /// The base search, kept to requests that carry this detail themselves or on their parent.
        /// </summary>
        public new PagingResult<WfMasterRequest> GetAll(RequestSearchModel search)
        {
            // ResidenceRequestNavigations is a single row, not a collection. The test checks
            // whether the detail exists, and Remove hands it to the set as one entity.
            return IncludeDetails(GetAll(search, p => p.ResidenceRequestNavigations != null || p.ParentRequestNavigation.ResidenceRequestNavigations != null)).ToPagingResult(search.PagingRequest);
        }

        public new WfMasterRequest GetById(int id)
        {
            return IncludeDetails(GetMasterRequestById(id)).FirstOrDefault();
        }

        /// <summary>
        /// The details name the pending signer, so each signature's user comes with its employee.
        /// </summary>
        public new WfMasterRequest GetDetails(int id)
        {
            return IncludeDetails(base.GetDetails(id)).Include(p => p.WfMasterRequestsSignatures).ThenInclude(p => p.UserCodeNavigation).ThenInclude(p => p.EmployeeCodeNavigation).FirstOrDefault();
        }

        public WfMasterRequest GetWithOutSigById(int id)
        {
            return IncludeDetails(GetMasterRequestWithOutSigById(id)).FirstOrDefault();
        }

        public void Add(ResidenceRequest entity)
        {
            _context.Set<ResidenceRequest>().Add(entity);
        }

        public void Edit(ResidenceRequest entity)
        {
            var row = _context.Set<ResidenceRequest>().FirstOrDefault(p => p.MasterRequestCode == entity.MasterRequestCode);
            // Found by MasterRequestCode; SetValues marks only the changed scalar values as
            // modified.
            _context.Entry(row).CurrentValues.SetValues(entity);
        }

        /// <summary>
        /// Removes only the detail row; the navigation must be loaded, as GetById does.
        /// </summary>
        public new void Remove(WfMasterRequest entity)
        {
            _context.Set<ResidenceRequest>().Remove(entity.ResidenceRequestNavigations);
        }

        /// <summary>
        /// Employees that already have a pending, uncanceled request of the residence type.
        /// </summary>
        public List<int?> GetRequestEmployeeCodes(int residenceTypeCode)
        {
            // The check Canceled != true also keeps rows where Canceled is null.
            // DepartmentApproval 0 is read here as pending. EmployeeCode is nullable, so the
            // distinct list can contain a null.
            return _context.Set<ResidenceRequest>()
                .Where(p => p.ResidenceTypeCode == residenceTypeCode && p.MasterRequestCodeNavigation.DepartmentApproval == 0
                    && p.MasterRequestCodeNavigation.Canceled != true)
                .Select(p => p.MasterRequestCodeNavigation.EmployeeCode).Distinct().ToList();
        }

        /// <summary>
        /// Employees linked to the user, narrowed to the division and HR statuses when given.
        /// </summary>
        public List<Employee> GetEmployees(int userCode, string divisionCode, List<int?> hRStatusCodeList)
        {
            // This stays a query, so it becomes a subquery of the employee query below rather than
            // a separate round trip.
            var userEmployees = _context.SecurityUserEmployees.Where(p => p.SecurityUserCode == userCode).Select(p => p.EmployeeCode);
            // The flag is worked out before the query, so a null or empty list turns the status
            // filter off. A null or empty divisionCode likewise turns the division filter off.
            bool byStatus = hRStatusCodeList != null && hRStatusCodeList.Count > 0;
            return _context.Employees
                .Where(p => userEmployees.Contains(p.EmployeeCode))
                .Where(p => string.IsNullOrEmpty(divisionCode) || p.DivisionCode == divisionCode)
                .Where(p => !byStatus || hRStatusCodeList.Contains(p.HRStatusCode))
                .ToList();
        }

        public List<Division> GetDivisions(List<string> divisionCodes)
        {
            return _context.Set<Division>().Where(p => divisionCodes.Contains(p.DivisionCode)).ToList();
        }

        /// <summary>
        /// Returns the set unexecuted, so callers can add filters and includes before anything is
        /// read.
        /// </summary>
        public IQueryable<EmployeesExtend> GetEmployeeExtend()
        {
            return _context.Set<EmployeesExtend>();
        }

        /// <summary>
        /// Files of the request's signatures, limited to the steps before stepNumber when it is given.
        /// </summary>
        public List<MasterRequestsSignatureFile> GetPreviousMasterRequestsSignatureFiles(int materRequestCode, int? stepNumber)
        {
            // With stepNumber 3, this returns files of the signatures at steps 1 and 2; with null,
            // it returns every file of the request. Each file comes with its signature loaded.
            return _context.Set<MasterRequestsSignatureFile>().Include(p => p.MasterRequestsSignature)
                .Where(p => p.MasterRequestsSignature.MasterRequestCode == materRequestCode
                    && (!stepNumber.HasValue || p.MasterRequestsSignature.StepNumber < stepNumber))
                .ToList();
        }

        private static IQueryable<WfMasterRequest> IncludeDetails(IQueryable<WfMasterRequest> query)
        {
            return query
                .Include(p => p.ResidenceRequestNavigations).ThenInclude(p => p.ResidenceTypeCodeNavigation)
                .Include(p => p.EmployeeCodeNavigation).ThenInclude(p => p.EmployeesExtend)
                .Include(p => p.ParentRequestNavigation).ThenInclude(p => p.ResidenceRequestNavigations).ThenInclude(p => p.ResidenceTypeCodeNavigation);
        }
    }
}
