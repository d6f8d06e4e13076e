/*
 * Repository for the medical insurance detail of a workflow master request and its family member
 * rows. Reads follow the base MasterRequestRepo queries, then IncludeDetails loads the detail with
 * its members, and does the same for the parent request. Edit loads the stored detail with its
 * members and matches the incoming members against them by IdNumber to update, delete or insert
 * rows. All changes are made on the tracked WorkflowContext only, and nothing here saves them.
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
    public class MedicalInsuranceRequestRepo : MasterRequestRepo, IMedicalInsuranceRequestRepo
    {
        public MedicalInsuranceRequestRepo(WorkflowContext context) : base(context)
        {
        }

        /// <summary>
        /// The base search, kept to requests that carry this detail themselves or on their parent.
        /// </summary>
        public new PagingResult<WfMasterRequest> GetAll(RequestSearchModel search)
        {
            // The includes come before paging, so each row on the page carries the detail and
            // family members for itself and for its parent.
            return IncludeDetails(GetAll(search, p => p.MedicalInsuranceRequest != null || p.ParentRequestNavigation.MedicalInsuranceRequest != null)).ToPagingResult(search.PagingRequest);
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

        public void Add(MedicalInsuranceRequest entity)
        {
            _context.Set<MedicalInsuranceRequest>().Add(entity);
        }

        public void Edit(MedicalInsuranceRequest entity)
        {
            // The stored row must exist. Its members are loaded so they can be compared with the
            // incoming ones. SetValues copies only scalar values, so the member collection is
            // synchronised separately below.
            var row = _context.Set<MedicalInsuranceRequest>().Include(p => p.MedicalInsuranceRequestFamilyMembers).FirstOrDefault(p => p.MasterRequestCode == entity.MasterRequestCode);
            _context.Entry(row).CurrentValues.SetValues(entity);
            var members = _context.Set<MedicalInsuranceRequestFamilyMember>();
            // ToList iterates a copy, so removals made inside the loop cannot disturb the
            // enumeration. Example: stored members A and B, incoming B and C; A is removed here, B
            // takes the incoming values, and C is added by the next loop.
            foreach (var old in row.MedicalInsuranceRequestFamilyMembers.ToList())
            {
                var match = entity.MedicalInsuranceRequestFamilyMembers.FirstOrDefault(p => p.IdNumber == old.IdNumber);
                if (match == null)
                    members.Remove(old);
                else
                {
                    // The incoming member gets the parent's code before its values are copied, so
                    // the stored row keeps pointing at this request.
                    match.MasterRequestCode = entity.MasterRequestCode;
                    _context.Entry(old).CurrentValues.SetValues(match);
                }
            }
            // Removed rows have IdNumbers that are absent from the incoming list, so whether they
            // are still in the loaded collection does not change this filter. Two incoming members
            // with the same new IdNumber are both added.
            foreach (var member in entity.MedicalInsuranceRequestFamilyMembers.Where(p => !row.MedicalInsuranceRequestFamilyMembers.Any(o => o.IdNumber == p.IdNumber)).ToList())
            {
                member.MasterRequestCode = entity.MasterRequestCode;
                members.Add(member);
            }
        }

        /// <summary>
        /// Removes only the detail row; the navigation must be loaded, as GetById does.
        /// </summary>
        public new void Remove(WfMasterRequest entity)
        {
            // The members are deleted together with the detail. Both navigations must be loaded,
            // as the IncludeDetails queries do.
            _context.Set<MedicalInsuranceRequestFamilyMember>().RemoveRange(entity.MedicalInsuranceRequest.MedicalInsuranceRequestFamilyMembers);
            _context.Set<MedicalInsuranceRequest>().Remove(entity.MedicalInsuranceRequest);
        }

        public List<MedicalInsuranceRequestStatus> GetMedicalInsuranceRequestStatus()
        {
            // Returns every status row, unfiltered.
            return _context.Set<MedicalInsuranceRequestStatus>().ToList();
        }

        public List<MedicalInsuranceRequest> GetEmployeeMedicalInsuranceRequestsNotRefused(int employeeCode, int requestTypeCode, int? ExecludedMasterRequestCode = null)
        {
            // Each request comes with its family members. Refused (DepartmentApproval 2) and
            // canceled requests are left out, and the optional code excludes the request being
            // edited.
            return _context.Set<MedicalInsuranceRequest>().Include(p => p.MedicalInsuranceRequestFamilyMembers)
                .Where(p => p.MasterRequestCodeNavigation.EmployeeCode == employeeCode
                    && p.MasterRequestCodeNavigation.RequestTypeCode == requestTypeCode
                    && p.MasterRequestCodeNavigation.DepartmentApproval != 2
                    && p.MasterRequestCodeNavigation.Canceled != true
                    && (!ExecludedMasterRequestCode.HasValue || p.MasterRequestCode != ExecludedMasterRequestCode))
                .ToList();
        }

        private static IQueryable<WfMasterRequest> IncludeDetails(IQueryable<WfMasterRequest> query)
        {
            return query
                .Include(p => p.MedicalInsuranceRequest).ThenInclude(p => p.MedicalInsuranceRequestFamilyMembers)
                .Include(p => p.ParentRequestNavigation).ThenInclude(p => p.MedicalInsuranceRequest).ThenInclude(p => p.MedicalInsuranceRequestFamilyMembers);
        }
    }
}
