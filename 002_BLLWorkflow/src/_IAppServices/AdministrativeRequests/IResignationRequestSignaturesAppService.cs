/*
 * Declares the service for signatures on resignation requests with int ids: save, per-user paging,
 * lookup, a request's signature list and history. Implementers must also satisfy ILogData and
 * ISendMailData.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Models.Workflow;
using Models.Workflow.AdministrativeRequests.Dto;
using DALTATO.ExtensionMethods.Paging;

namespace BLL.Workflow._IAppServices.AdministrativeRequests
{
    public interface IResignationRequestSignaturesAppService : ILogData, ISendMailData
    {
        int SaveSignature(ResignationRequestSignatureDto dto);
        PagingResult<ResignationRequestSignatureDto> GetRequestSignaturesByUser(RequestSearchDto search);
        ResignationRequestSignatureDto GetSignatureById(int resignationRequestSignatureId);

        /// <summary>
        /// Asynchronous and keyed by an int request id, so callers must await it.
        /// </summary>
        Task<List<ResignationRequestSignatureDto>> GetResignationRequestsSignatures(int id);
        /// <summary>
        /// History returns resignation request DTOs in a plain, unpaged list.
        /// </summary>
        List<ResignationRequestDto> GetRequestHistory(RequestSearchDto requestSearchModel);
    }
}
