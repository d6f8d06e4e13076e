/*
 * Declares the disclaimer signature service: a user's signatures paged, one signature by code, all
 * signatures of a request, and saving a signature.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DAL.Workflow.Models;
using Models.Workflow;
using Models.Workflow.AdministrativeRequests.Dto;
using DALTATO.ExtensionMethods.Paging;

namespace BLL.Workflow._IAppServices.AdministrativeRequests
{
    public interface IDisclaimerSignaturesAppService : ILogData, ISendMailData
    {
        /// <summary>
        /// Pages DisclaimerRequestModel from DAL.Workflow.Models rather than a DTO.
        /// </summary>
        PagingResult<DisclaimerRequestModel> GetRequestSignaturesByUser(RequestSearchDto searchDto);
        DisclaimerSignatureDto GetDisclaimerSignatureById(int disclaimerRequestSignatureCode);
        Task<List<DisclaimerSignatureDto>> GetDisclaimerRequestSignatures(int requestCode);
        int SaveDisclaimerSignature(DisclaimerSignatureDto dto);
    }
}
