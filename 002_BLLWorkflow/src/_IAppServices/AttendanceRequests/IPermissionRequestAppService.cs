/*
 * Declares the permission request service with long ids. Paging, GetById, GetDetails, save and
 * remove are asynchronous, while GetWithOutSigById and cancel are synchronous. Implementers must
 * also satisfy ILogData and ISendMailData.
 */
using Models.Workflow;
using Models.Workflow.AttendanceRequests.Dto;
using DALTATO.ExtensionMethods.Paging;
using System;
using System.Threading.Tasks;

namespace BLL.Workflow._IAppServices.AttendanceRequests
{
    public interface IPermissionRequestAppService : ILogData, ISendMailData
    {
        Task<PagingResult<PermissionRequestDto>> GetAll(RequestSearchDto search);
        Task<PermissionRequestDto> GetById(long id);
        /// <summary>
        /// Returns a separate details DTO, not the PermissionRequestDto used by GetById.
        /// </summary>
        Task<PermissionRequestDetailsDto> GetDetails(long id);
        PermissionRequestDto GetWithOutSigById(long id);
        Task SavePermissionRequest(PermissionRequestDto permissionRequest, long id = 0);
        Task<int> Remove(long id, int actionBy);
        /// <summary>
        /// The only synchronous write here; the actor and the date are supplied by the caller.
        /// </summary>
        void CancelRequest(long id, int actionBy, DateTime actionDate);
    }
}
