/*
 * Declares the service for final signatures on compensation requests for a day of rest: save,
 * per-user paging, lookup, a request's final signatures, and a details lookup. Implementers must
 * also satisfy ILogData and ISendMailData.
 */
using Models.Workflow;
using Models.Workflow.AttendanceRequests.Dto;
using DALTATO.ExtensionMethods.Paging;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BLL.Workflow._IAppServices.AttendanceRequests
{
    public interface ICompensationDayOfRequestFinalSignatureAppService : ILogData, ISendMailData
    {
        int SaveFinalSignature(CompensationRequestFinalDayRestSignatureDto dto);
        PagingResult<CompensationRequestFinalDayRestSignatureDto> GetRequestFinalSignaturesByUser(RequestSearchDto search);
        CompensationRequestFinalDayRestSignatureDto GetFinalSignatureById(long permissionRequestSignatureId);

        /// <summary>
        /// Asynchronous and keyed by a long request id.
        /// </summary>
        Task<List<CompensationRequestFinalDayRestSignatureDto>> GetCompensationRequestsFinalSignatures(long id);
        /// <summary>
        /// Returns the same DTO type as GetFinalSignatureById, unlike the overtime service, which
        /// has a separate details DTO.
        /// </summary>
        CompensationRequestFinalDayRestSignatureDto GetFinalSigWithDetails(long finalSigId); 
    }

}
