/*
 * Declares the service for signatures on penalty requests: save, per-user paging, lookup, a
 * request's signatures and history. Unlike the overtime and attendance signature services, its ids
 * are int, not long.
 */
using Models.Workflow;
using Models.Workflow.AdministrativeRequests.Dto;
using DALTATO.ExtensionMethods.Paging;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BLL.Workflow._IAppServices.AdministrativeRequests
{
    public interface IPenaltyRequestSignaturesAppService : ILogData, ISendMailData
    {
        int SaveSignature(PenaltyRequestSignatureDto dto);
        PagingResult<PenaltyRequestSignatureDto> GetRequestSignaturesByUser(RequestSearchDto searchDto);
        PenaltyRequestSignatureDto GetSignatureById(int penaltyRequestSignatureCode);

        #region History
        /// <summary>
        /// The request id is an int and the call is asynchronous, so it must be awaited.
        /// </summary>
        Task<List<PenaltyRequestSignatureDto>> GetPenaltyRequestSignature(int id);
        /// <summary>
        /// History returns penalty request DTOs rather than signature DTOs.
        /// </summary>
        List<PenaltyRequestDto> GetRequestHistory(RequestSearchDto requestSearchModel);

        #endregion
    }
}
