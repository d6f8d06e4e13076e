/*
 * Declares the client transfer request service, with the same shape as the task force service.
 * Implementers must also satisfy ILogData and ISendMailData.
 */
using Models.Workflow;
using Models.Workflow.ClientRequests;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BLL.Workflow._IAppServices.ClientRequests
{
    public interface IClientTransferRequestAppService : ILogData, ISendMailData
    {
        /// <summary>
        /// Returns an unpaged list synchronously; the other write and lookup members return Tasks.
        /// </summary>
        List<WfClientMasterRequestDto> GetAll(RequestSearchDto search);
        Task<WfClientMasterRequestDto> GetById(int id);
        Task<WfClientMasterRequestDto> GetDetails(int id);
        WfClientMasterRequestDto GetWithOutSigById(int id);
        Task<int> Add(WfClientMasterRequestDto model);
        Task<int> Edit(WfClientMasterRequestDto model);
        Task<int> Remove(int id, int actionBy);
    }
}
