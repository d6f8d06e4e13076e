/*
 * Declares what a service for final signatures on overtime requests must offer: save a signature,
 * page a user's signatures, load one by id, list a request's signatures, and load one with its
 * details. Implementers must also satisfy ILogData and ISendMailData.
 */
using Models.Workflow.AdministrativeRequests.Dto;
using DALTATO.ExtensionMethods.Paging;
using Models.Workflow;
using System.Collections.Generic;
using System.Threading.Tasks;



namespace BLL.Workflow._IAppServices.AdministrativeRequests
{
    public interface IOverTimeRequestFinalSignaturesAppService : ILogData, ISendMailData
    {
        int SaveOverTimeFinalSignature(OverTimeRequestFinalSignatureDto dto);
        PagingResult<OverTimeRequestFinalSignatureDto> GetOverTimeRequestFinalSignaturesByUser(RequestSearchDto search);
        OverTimeRequestFinalSignatureDto GetFinalSignatureById(long permissionRequestSignatureId);

        /// <summary>
        /// This is the only asynchronous member here, so callers must await the Task to get the
        /// list for the given request id.
        /// </summary>
        Task<List<OverTimeRequestFinalSignatureDto>> GetOverTimeRequestsFinalSignatures(long id);
        /// <summary>
        /// Get final signature with details 
        /// </summary>
        /// <param name="finalSigId"></param>
        OverTimeFinalSigDetailsDto GetFinalSigWithDetails(long finalSigId);
    }
}
