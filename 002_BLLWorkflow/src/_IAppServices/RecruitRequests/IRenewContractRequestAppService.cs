/*
 * Declares the contract for contract-renewal requests over WfMasterRequestDto, with async add,
 * edit, remove and detail reads and an async documenting step that returns a bool.
 */
using Models.Workflow;
using DALTATO.ExtensionMethods.Paging;
using System.Threading.Tasks;

namespace BLL.Workflow._IAppServices.RecruitRequests
{
    public interface IRenewContractRequestAppService : ILogData, ISendMailData
    {
        PagingResult<WfMasterRequestDto> GetAll(RequestSearchDto search);
        Task<WfMasterRequestDto> GetById(int id);

        Task<WfMasterRequestDto> GetDetails(int id);

        WfMasterRequestDto GetWithOutSigById(int id);

        Task<int> Add(WfMasterRequestDto model);
        Task<int> Edit(WfMasterRequestDto model);
        Task<int> Remove(int id, int actionBy);
        /// <summary>
        /// Takes a master request code and yields a bool once the Task completes.
        /// </summary>
        Task<bool> DocumentContract(int masterRequestCode);
    }
}
