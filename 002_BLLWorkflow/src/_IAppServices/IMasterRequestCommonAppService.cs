using System.Threading.Tasks;
using Models.Workflow;
using DALTATO.ExtensionMethods.Paging;

namespace BLL.Workflow._IAppServices
{
    /// <summary>
    /// List, save and remove shared by the master requests whose repositories use IMasterRequestCommonRepo.
    /// </summary>
    public interface IMasterRequestCommonAppService
    {
        Task<PagingResult<WfMasterRequestDto>> GetAll(RequestSearchDto search);
        WfMasterRequestDto GetWithOutSigById(int id);
        Task Save(WfMasterRequestDto masterRequestDto, long id = 0);
        Task<int> Remove(int id, int actionBy);
    }
}
