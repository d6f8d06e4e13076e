/*
 * Declares the contract for consolidated purchases requests over WfMasterRequestDto: paging,
 * listing by an optional code, lookups, add, edit and remove, and reading and updating a
 * purchases-order flag. It extends IMasterRequestsAppService in addition to the logging and mail
 * interfaces.
 */
using Models.Workflow;
using DALTATO.ExtensionMethods.Paging;
using System.Collections.Generic;

namespace BLL.Workflow._IAppServices.PurchasesRequests
{
    public interface IConslidatedPurchasesRequestAppService : IMasterRequestsAppService, ILogData, ISendMailData
    {
        PagingResult<WfMasterRequestDto> GetAll(RequestSearchDto search);
        /// <summary>
        /// The code is nullable, so a call may pass null instead of a consolidated request code.
        /// </summary>
        List<WfMasterRequestDto> GetConslidatedPurchasesRequests(int? conslidatedPurchasesRequestCode);
        WfMasterRequestDto GetById(int id);
        WfMasterRequestDto GetDetails(int id);
        WfMasterRequestDto GetWithOutSigById(int id);

        bool GetHasPurchasesOrderForConslidatedPurchasesRequest(int conslidatedPurchasesRequestCode);
        int Add(WfMasterRequestDto model, out List<EmployeeDto> lstMailAddresses);
        int Edit(WfMasterRequestDto model, out List<EmployeeDto> lstMailAddresses);
        /// <summary>
        /// Remove takes only the id here, with no actionBy argument.
        /// </summary>
        int Remove(int id);
        int UpdateHasPurchasesOrder(int id, bool hasPurchasesOrder);
    }
}
