/*
 * Declares the service for signatures on fingerprint requests with long ids: save, per-user
 * paging, lookup, a request's signatures and history. Implementers must also satisfy ILogData and
 * ISendMailData.
 */
using Models.Workflow;
using Models.Workflow.AttendanceRequests.Dto;
using DALTATO.ExtensionMethods.Paging;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BLL.Workflow._IAppServices.AttendanceRequests
{
    public interface IFingerPrintRequestSignaturesAppService : ILogData, ISendMailData
    {
        int SaveSignature(FingerPrintRequestSignatureDto dto);
        PagingResult<FingerPrintRequestSignatureDto> GetRequestSignaturesByUser(RequestSearchDto search);
        FingerPrintRequestSignatureDto GetSignatureById(long permissionRequestSignatureId);

        /// <summary>
        /// Asynchronous and keyed by a long request id.
        /// </summary>
        Task<List<FingerPrintRequestSignatureDto>> GetFingerPrintRequestSignature(long id);
        /// <summary>
        /// History returns fingerprint request DTOs in an unpaged list.
        /// </summary>
        List<FingerPrintRequestDto> GetRequestHistory(RequestSearchDto requestSearchModel);
    }
}
