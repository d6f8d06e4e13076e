/*
 * Declares the service for signatures on permission requests with long ids: save, per-user paging,
 * lookup, a request's signatures and history. Implementers must also satisfy ILogData and
 * ISendMailData.
 */
using Models.Workflow;
using Models.Workflow.AttendanceRequests.Dto;
using DALTATO.ExtensionMethods.Paging;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BLL.Workflow._IAppServices.AttendanceRequests
{
    public interface IPermissionRequestSignaturesAppService : ILogData, ISendMailData
    {
        int SaveSignature(PermissionRequestSignatureDto dto);
        PagingResult<PermissionRequestSignatureDto> GetRequestSignaturesByUser(RequestSearchDto search);
        PermissionRequestSignatureDto GetSignatureById(long permissionRequestSignatureId);

        /// <summary>
        /// Asynchronous, so callers must await the list.
        /// </summary>
        Task<List<PermissionRequestSignatureDto>> GetPermissionRequestsSignatures(long id);
        /// <summary>
        /// History returns permission request DTOs, not signature DTOs.
        /// </summary>
        List<PermissionRequestDto> GetRequestHistory(RequestSearchDto requestSearchModel);
    }
}
