/*
 * Declares list, lookup, save, remove and cancel operations for promotion requests, plus a lookup
 * of employee data by employee code. GetById, GetDetails and GetWithOutSigById each return a
 * PromotionRequestDto for a long id, and ILogData and ISendMailData come with the contract.
 */
using Models.Workflow;
using Models.Workflow.FinancialRequests.Dto;
using DALTATO.ExtensionMethods.Paging;
using System;
using System.Threading.Tasks;

namespace BLL.Workflow._IAppServices.FinancialRequests
{
    public interface IPromotionRequestAppService :
        ILogData, ISendMailData
    {
        PagingResult<PromotionRequestDto> GetAll(RequestSearchDto search);
        PromotionRequestDto GetById(long id);
        PromotionRequestDto GetDetails(long id);
        PromotionRequestDto GetWithOutSigById(long id);

        /// <summary>
        /// This is the only asynchronous member, and id defaults to 0 when the caller omits it.
        /// </summary>
        Task SavePromotionRequest(PromotionRequestDto promotionRequest, long id = 0);
        int Remove(long id, int actionBy);
        void CancelRequest(long id, int actionBy, DateTime actionDate);
        PromotionRequestEmployeeDataDto GetPromotionRequestEmployeeData(int employeeCode);
    }
}
