/*
 * Declares the resignation request service with int ids. GetById, GetDetails, save and remove are
 * asynchronous, while paging, GetWithOutSigById and cancel are synchronous. Implementers must also
 * satisfy ILogData and ISendMailData.
 */
using Models.Workflow;
using Models.Workflow.AdministrativeRequests.Dto;
using DALTATO.ExtensionMethods.Paging;
using System;
using System.Threading.Tasks;

namespace BLL.Workflow._IAppServices.AdministrativeRequests
{
    public interface IResignationRequestAppService: ILogData, ISendMailData
    {
        PagingResult<ResignationRequestDto> GetAll(RequestSearchDto search);
        Task<ResignationRequestDto> GetById(int id);
        Task<ResignationRequestDto> GetDetails(int id);
        ResignationRequestDto GetWithOutSigById(int id);
        /// <summary>
        /// Returns a plain Task, so callers get no value back, and id defaults to 0 when omitted.
        /// </summary>
        Task SaveResignationRequest(ResignationRequestDto resignationRequest, int id = 0);
        Task<int> Remove(int id, int actionBy);
        /// <summary>
        /// This cancel is synchronous, unlike the other write operations in this interface.
        /// </summary>
        void CancelRequest(int id, int actionBy, DateTime actionDate);
    }
}
