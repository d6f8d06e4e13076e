/*
 * Declares the contract for purchases requests over WfMasterRequestDto, adding queries for
 * requests not yet consolidated and for summary detail lines across several requests. Like the
 * consolidated contract, it extends IMasterRequestsAppService, ILogData and ISendMailData.
 */
using Models.Workflow;
using Models.Workflow.PurchasesRequests.Dto;
using DALTATO.ExtensionMethods.Paging;
using System.Collections.Generic;

namespace BLL.Workflow._IAppServices.PurchasesRequests
{
    public interface IPurchasesRequestAppService : IMasterRequestsAppService, ILogData, ISendMailData
    {
        PagingResult<WfMasterRequestDto> GetAll(RequestSearchDto search);
        WfMasterRequestDto GetById(int id);
        WfMasterRequestDto GetDetails(int id);
        WfMasterRequestDto GetWithOutSigById(int id);

        /// <summary>
        /// The code is nullable, so callers can pass null.
        /// </summary>
        List<PurchasesRequestDto> GetNotConslidatedPurchasesRequests(int? conslidatedPurchasesRequestCode);
        /// <summary>
        /// Takes a list of request codes and returns PurchasesRequestDetailDto items, which are a
        /// different type from the master request DTO.
        /// </summary>
        List<PurchasesRequestDetailDto> GetSummaryDetailsOfPurchasesRequests(List<int> purchasesRequestCodes);
        int Add(WfMasterRequestDto model, out List<EmployeeDto> lstMailAddresses);
        int Edit(WfMasterRequestDto model, out List<EmployeeDto> lstMailAddresses);
        int Remove(int id);
    }
}
