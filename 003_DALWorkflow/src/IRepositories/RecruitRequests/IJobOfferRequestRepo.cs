/*
 * Describes a generic repository for job offer requests; JobOfferRequest here is a type parameter
 * chosen by the implementer, and the other reads return WfMasterRequest objects found by job offer
 * or master request ids.
 */
using DAL.Workflow.Entities;

using DAL.Workflow.Models;
using DALTATO.ArchitectureBase.IRepositories;
using System;

namespace DAL.Workflow.IRepositories.RecruitRequests
{
    public interface IJobOfferRequestRepo<JobOfferRequest> : IDisposable, IDomainRepository<JobOfferRequest>
    {
        JobOfferRequest GetJobOfferRequestById(int id);
        WfMasterRequest GetJobOfferRequestByJobOfferId(int id);
        /// <summary>
        /// Returns a nullable int, so callers must handle a null result.
        /// </summary>
        int? GetJobOfferRequestId(int JobOfferCode);
        JobOfferRequest GetRequestByJobofferId(int id);
        WfMasterRequest GetJobOfferRequestByMasterRequestId(int MasterRequestId);
        WfMasterRequest GetJobOfferRequestByMRequestId(int MasterRequestId);
        WfMasterRequest GetById(int id);
        void UpdateDepartmentApprovalByJobOfferCode(int jobOfferCode);
        bool CheckValidToCancel(int JobOfferCode);
        bool CheckDepartmentApproval(int jobOfferCode);
    }
}
