/*
 * Declares a business card printing request service built on the shared WfMasterRequestDto with
 * int ids. Add and Edit are synchronous and return an int, while Remove is asynchronous.
 */
using Models.Workflow;
using DALTATO.ExtensionMethods.Paging;

namespace BLL.Workflow._IAppServices.AdministrativeRequests
{
    public interface IPrintBusinessCardRequestAppService : ILogData, ISendMailData
    {
        PagingResult<WfMasterRequestDto> GetAll(RequestSearchDto search);
        WfMasterRequestDto GetById(int id);
        WfMasterRequestDto GetDetails(int id);
        WfMasterRequestDto GetWithOutSigById(int id);
        int Add(WfMasterRequestDto model);
        int Edit(WfMasterRequestDto model);
        /// <summary>
        /// Remove returns a Task, so callers must await it to get the int result.
        /// </summary>
        System.Threading.Tasks.Task<int> Remove(int id, int actionBy);
    }
}
