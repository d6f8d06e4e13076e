/*
 * Mirrors the loan signature contract for promotion requests, with saving, paged lookup by user,
 * single and per-request signature fetches, and request history. The interface name is used as
 * spelled.
 */
using Models.Workflow;
using Models.Workflow.FinancialRequests.Dto;
using DALTATO.ExtensionMethods.Paging;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BLL.Workflow._IAppServices.FinancialRequests
{
    public interface IPromotionRequestSignaturAppService : ILogData, ISendMailData
    {
        int SaveSignature(PromotionRequestSignatureDto dto);
        /// <summary>
        /// Signatures come back in a PagingResult driven by the RequestSearchDto, while
        /// GetRequestHistory below returns a plain List.
        /// </summary>
        PagingResult<PromotionRequestSignatureDto> GetRequestSignaturesByUser
            (RequestSearchDto search);
        PromotionRequestSignatureDto GetSignatureById(long permissionRequestSignatureId);

        Task<List<PromotionRequestSignatureDto>> GetPromotionRequestSignatures(long id);
        List<PromotionRequestDto> GetRequestHistory
            (RequestSearchDto requestSearchModel);
    }
}
