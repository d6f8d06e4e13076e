/*
 * Declares the service for signatures on day-off change requests. Implementers must also satisfy
 * ILogData and ISendMailData.
 */
using Models.Workflow;
using Models.Workflow.AdministrativeRequests.Dto;
using DALTATO.ExtensionMethods.Paging;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BLL.Workflow._IAppServices.AttendanceRrequests
{
    public interface IChangeDayOffRequestSignatureAppService : ILogData, ISendMailData
    {
        int SaveSignature(ChangeDayoffRequestSignatureDto dto);
        /// <summary>
        /// Returns a plain list of navigation DTOs, not a PagingResult like the other signature
        /// services.
        /// </summary>
        List<ChangeDayoffRequestSignatureWithNavigationDto> GetRequestSignaturesByUser(RequestSearchDto search);
        ChangeDayoffRequestSignatureDto GetSignatureById(long permissionRequestSignatureId);

        /// <summary>
        /// Asynchronous, and also returns the navigation variant of the signature DTO.
        /// </summary>
        Task<List<ChangeDayoffRequestSignatureWithNavigationDto>> GetChangeDayOffRequestSignatures(long id);
        /// <summary>
        /// Unlike its siblings, history here returns signature DTOs rather than request DTOs.
        /// </summary>
        List<ChangeDayoffRequestSignatureDto> GetRequestHistory(RequestSearchDto requestSearchModel);
    }
}
