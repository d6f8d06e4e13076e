/*
 * Declares the fingerprint request service with long ids. GetById, GetDetails, save and remove are
 * asynchronous, while paging, GetWithOutSigById and cancel are synchronous. Implementers must also
 * satisfy ILogData and ISendMailData.
 */
using Models.Workflow;
using Models.Workflow.AttendanceRequests.Dto;
using DALTATO.ExtensionMethods.Paging;
using System;
using System.Threading.Tasks;

namespace BLL.Workflow._IAppServices.AttendanceRequests
{
    public interface IFingerPrintRequestAppService : ILogData, ISendMailData
    {
        PagingResult<FingerPrintRequestDto> GetAll(RequestSearchDto search);
        Task<FingerPrintRequestDto> GetById(long id);
        Task<FingerPrintRequestDto> GetDetails(long id);
        FingerPrintRequestDto GetWithOutSigById(long id);
        /// <summary>
        /// Returns a plain Task, and id defaults to 0 when omitted.
        /// </summary>
        Task SaveFingerPrintRequest(FingerPrintRequestDto permissionRequest, long id = 0);
        Task<int> Remove(long id, int actionBy);
        /// <summary>
        /// Synchronous, unlike Remove, and takes the actor and the action date from the caller.
        /// </summary>
        void CancelRequest(long id, int actionBy, DateTime actionDate);
    }
}
