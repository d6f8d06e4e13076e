/*
 * Declares the contract for job offer requests. Along with the usual paging, lookup, save and
 * remove members, it maps between job offer codes and master request codes, edits a request's
 * track and section, updates department approval, and exposes two yes/no checks. ILogData and
 * ISendMailData are inherited.
 */
using Models.Workflow;
using Models.Workflow.RecruitRequests.Dto;
using DALTATO.ExtensionMethods.Paging;
using System;
using System.Threading.Tasks;

namespace BLL.Workflow._IAppServices.RecruitRequests
{
    public interface IJobOfferRequestAppService : ILogData, ISendMailData
    {
        PagingResult<WfMasterRequestDto> GetAll(RequestSearchDto search);
        WfMasterRequestDto GetById(int id);
        /// <summary>
        /// The return type is int?, so callers must handle a null result.
        /// </summary>
        int? GetJobOfferRequestId(int JobOfferCode);

        WfMasterRequestDto GetByMasterRequestId(int MasterRequestCode);
        WfMasterRequestDto GetWithOutSigById(int id);
        Task<int> Remove(int id, int actionBy);
        Task<WfMasterRequestDto> GetDetails(int id);
        Task SaveJobOfferRequest(WfMasterRequestDto masterRequest, long id = 0);
        /// <summary>
        /// The arguments are the master request code, track code, section code and client
        /// date-time, and the method returns only a Task with no value.
        /// </summary>
        Task EditJobOfferRequest(int masterRequestCode, int trackCode, string sectionCode, DateTime clientDateTime);
        int UpdateDepartmentApprovalByJobOfferCode(int JobOfferCode);


        JobOfferRequestDto GetJobOffer(int JobOfferCode);

        /// <summary>
        /// CheckValidToCancel and CheckDepartmentApproval are synchronous bool checks keyed by job
        /// offer code.
        /// </summary>
        bool CheckValidToCancel(int JobOfferCode);
        bool CheckDepartmentApproval(int jobOfferCode);
    }
}
