/*
 * Declares the contract for ordinary (non-final) signatures on overtime requests: saving, per-user
 * paging, lookup by long id, a request's signature list and the overtime request history.
 * Implementers must also satisfy ILogData and ISendMailData.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Models.Workflow;
using Models.Workflow.AdministrativeRequests.Dto;
using DALTATO.ExtensionMethods.Paging;



namespace BLL.Workflow._IAppServices.AdministrativeRequests
{
    public interface IOverTimeRequestSignaturesAppService : ILogData, ISendMailData
    {
        int SaveSignature(OverTimeRequestSignatureDto dto);
        PagingResult<OverTimeRequestSignatureDto> GetRequestSignaturesByUser(RequestSearchDto search);
        OverTimeRequestSignatureDto GetSignatureById(long permissionRequestSignatureId);

        Task<List<OverTimeRequestSignatureDto>> GetOverTimeRequestsSignatures(long id);
        /// <summary>
        /// The history is returned as overtime request DTOs, not as signature DTOs, and is a plain
        /// list rather than a paged result.
        /// </summary>
        List<OverTimeRequestDto> GetRequestHistory(RequestSearchDto requestSearchModel);

    }
}
