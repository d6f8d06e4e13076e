/*
 * Reads job offer requests, the JobOfferRequest detail of a WfMasterRequest, and stages changes to
 * them. A request can be reached either by its master request code or by its JobOfferCode.
 * Master-request reads go through IncludeDetails, which loads the detail on the request and on its
 * parent. The check methods answer yes/no questions about all requests of one job offer, such as
 * whether department approval is set or whether no signer has acted yet. Changes are only staged
 * on the inherited context.
 */
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.RecruitRequests;
using DAL.Workflow.IRepositories.RecruitRequests;
using Microsoft.EntityFrameworkCore;
using System.Linq;

namespace DAL.Workflow.Repositories.RecruitRequests
{
    /// <summary>
    /// Job offer requests keyed by master request code, also found by their job offer code.
    /// </summary>
    public class JobOfferRequestRepo : MasterRequestRepo, IJobOfferRequestRepo<JobOfferRequest>
    {
        public JobOfferRequestRepo(WorkflowContext context) : base(context)
        {
        }

        private DbSet<JobOfferRequest> Details => _context.Set<JobOfferRequest>();

        public JobOfferRequest GetJobOfferRequestById(int id)
        {
            // Returns the detail rather than the master, with MasterRequestCodeNavigation loaded;
            // id is the master request code.
            return Details.Include(p => p.MasterRequestCodeNavigation).FirstOrDefault(p => p.MasterRequestCode == id);
        }

        public WfMasterRequest GetJobOfferRequestByJobOfferId(int id)
        {
            return IncludeDetails(_context.Set<WfMasterRequest>()).FirstOrDefault(p => p.JobOfferRequest.JobOfferCode == id);
        }

        public int? GetJobOfferRequestId(int JobOfferCode)
        {
            // The cast to int? makes a job offer with no request yield null instead of 0.
            return Details.Where(p => p.JobOfferCode == JobOfferCode).Select(p => (int?)p.MasterRequestCode).FirstOrDefault();
        }

        public JobOfferRequest GetRequestByJobofferId(int id)
        {
            // Returns the detail alone, with no navigation loaded, or null.
            return Details.FirstOrDefault(p => p.JobOfferCode == id);
        }

        public WfMasterRequest GetJobOfferRequestByMasterRequestId(int MasterRequestId)
        {
            return IncludeDetails(GetMasterRequestWithOutSigById(MasterRequestId)).FirstOrDefault();
        }

        /// <summary>
        /// Unlike GetJobOfferRequestByMasterRequestId, this also loads signatures and files.
        /// </summary>
        public WfMasterRequest GetJobOfferRequestByMRequestId(int MasterRequestId)
        {
            return IncludeDetails(GetMasterRequestById(MasterRequestId)).FirstOrDefault();
        }

        /// <summary>
        /// new hides the inherited GetById, so a call through a MasterRequestRepo reference skips
        /// these includes.
        /// </summary>
        public new WfMasterRequest GetById(int id)
        {
            return IncludeDetails(GetQueryableMasterRequestById(id)).FirstOrDefault();
        }

        public void UpdateDepartmentApprovalByJobOfferCode(int jobOfferCode)
        {
            // Only the first request matching the job offer code is updated, and only its
            // DepartmentApproval column is flagged.
            var request = _context.Set<WfMasterRequest>().FirstOrDefault(p => p.JobOfferRequest.JobOfferCode == jobOfferCode);
            request.DepartmentApproval = 1;
            _context.Entry(request).Property(x => x.DepartmentApproval).IsModified = true;
        }

        /// <summary>
        /// True when the job offer has an uncanceled request on which no signer has acted yet.
        /// </summary>
        public bool CheckValidToCancel(int JobOfferCode)
        {
            // Approved != 0 marks a signer who has acted, and a request with no signature rows
            // passes this test. Example: signatures with Approved 0 and 0 give true; adding one
            // with Approved 1 gives false.
            return _context.Set<WfMasterRequest>().Any(p => p.JobOfferRequest.JobOfferCode == JobOfferCode
                && p.Canceled != true
                && !p.WfMasterRequestsSignatures.Any(s => s.Approved != 0));
        }

        public bool CheckDepartmentApproval(int jobOfferCode)
        {
            // Any request of the job offer with DepartmentApproval 1 makes this true, whether or
            // not it is canceled.
            return _context.Set<WfMasterRequest>().Any(p => p.JobOfferRequest.JobOfferCode == jobOfferCode && p.DepartmentApproval == 1);
        }

        public void Add(JobOfferRequest entity)
        {
            Details.Add(entity);
        }

        public void Edit(JobOfferRequest entity)
        {
            // The row is found by the entity's MasterRequestCode, and SetValues then copies all of
            // the entity's values over the tracked row.
            var row = Details.FirstOrDefault(p => p.MasterRequestCode == entity.MasterRequestCode);
            _context.Entry(row).CurrentValues.SetValues(entity);
        }

        public void Remove(JobOfferRequest entity)
        {
            // Remove attaches a detached entity in the Deleted state. The master request is not
            // touched.
            Details.Remove(entity);
        }

        /// <summary>
        /// Loads the job offer detail both of the request and of its ParentRequestNavigation.
        /// </summary>
        private static IQueryable<WfMasterRequest> IncludeDetails(IQueryable<WfMasterRequest> query)
        {
            return query
                .Include(p => p.JobOfferRequest)
                .Include(p => p.ParentRequestNavigation).ThenInclude(p => p.JobOfferRequest);
        }
    }
}
