/*
 * Declares the service for ordinary signatures on compensation requests for a day of rest, with
 * long ids: save, per-user paging, lookup, a request's signatures and history. Implementers must
 * also satisfy ILogData and ISendMailData.
 */
using Models.Workflow;
using Models.Workflow.AttendanceRequests.Dto; 
using DALTATO.ExtensionMethods.Paging;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BLL.Workflow._IAppServices.AttendanceRequests
{
    public interface ICompensationDayOfRequestSignatureAppService : ILogData, ISendMailData
    {
        int SaveSignature(CompensationRequestForADayOfRestSignatureDto dto);
        PagingResult<CompensationRequestForADayOfRestSignatureDto> GetRequestSignaturesByUser(RequestSearchDto search);
        CompensationRequestForADayOfRestSignatureDto GetSignatureById(long compensationRequestSignatureId);

        /// <summary>
        /// Asynchronous, so callers must await the list.
        /// </summary>
        Task<List<CompensationRequestForADayOfRestSignatureDto>> GetCompensationRequestsSignatures(long id);
        /// <summary>
        /// History returns compensation request DTOs rather than signature DTOs.
        /// </summary>
        List<CompensationRequestForADayOfRestDto> GetRequestHistory(RequestSearchDto requestSearchModel); 
    }

}
