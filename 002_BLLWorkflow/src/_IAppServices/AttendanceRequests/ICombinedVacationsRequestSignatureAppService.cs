/*
 * Declares the service for signatures on combined vacation requests: save, per-user paging, lookup
 * by long id, a request's signatures, history, and the signature configuration. Implementers must
 * also satisfy ILogData and ISendMailData.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Models.Workflow;
using Models.Workflow.AttendanceRequests.Dto;
using DALTATO.ExtensionMethods.Paging;

namespace BLL.Workflow._IAppServices.AttendanceRequests
{
    public interface ICombinedVacationsRequestSignatureAppService : ILogData, ISendMailData
    {
        int SaveSignature(CombinedVacationRequestSignatureDto dto);
        PagingResult<CombinedVacationRequestSignatureDto> GetRequestSignaturesByUser(RequestSearchDto search);
        CombinedVacationRequestSignatureDto GetSignatureById(long permissionRequestSignatureId);

        /// <summary>
        /// Asynchronous and keyed by a long request id, so callers must await the list.
        /// </summary>
        Task<List<CombinedVacationRequestSignatureDto>> GetCombinedVacationsRequestSignature(long id);
        /// <summary>
        /// History returns combined vacation request DTOs, not signature DTOs.
        /// </summary>
        List<CombinedVacationRequestDto> GetRequestHistory(RequestSearchDto requestSearchModel);

        /// <summary>
        /// Vacation Signature Config: list of mandatory signatures and readonly signatures with their params
        /// </summary>
        /// <returns></returns>
        VacationSignatureConfigParameterDto GetVacationSignatureConfigParameter();
    }
}
