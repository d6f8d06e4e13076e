/*
 * Declares a vehicle request service on WfMasterRequestDto with int ids. Add and Edit are
 * synchronous and Remove is asynchronous. Implementers must also satisfy ILogData and
 * ISendMailData.
 */
using Models.Workflow;
using DALTATO.ExtensionMethods.Paging;

namespace BLL.Workflow._IAppServices.AdministrativeRequests
{
    public interface IVehicleRequestAppService : ILogData, ISendMailData
    {
        PagingResult<WfMasterRequestDto> GetAll(RequestSearchDto search);
        WfMasterRequestDto GetById(int id);
        WfMasterRequestDto GetDetails(int id);
        WfMasterRequestDto GetWithOutSigById(int id);
        int Add(WfMasterRequestDto model);
        int Edit(WfMasterRequestDto model);
        /// <summary>
        /// Callers must await the Task to get the int result.
        /// </summary>
        System.Threading.Tasks.Task<int> Remove(int id, int actionBy);
    }
}
