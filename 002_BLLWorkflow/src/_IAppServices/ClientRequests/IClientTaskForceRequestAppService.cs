/*
 * Declares the client task force request service on WfClientMasterRequestDto with int ids.
 * Implementers must also satisfy ILogData and ISendMailData.
 */
using Models.Workflow;
using Models.Workflow.ClientRequests;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BLL.Workflow._IAppServices.ClientRequests
{
    public interface IClientTaskForceRequestAppService: ILogData, ISendMailData
    {
        /// <summary>
        /// Returns a plain, unpaged list, and synchronously, while most other members are
        /// asynchronous.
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
