/*
 * Declares the employee housing request service: paged search, reads by id, a signature check, and
 * remove and save of WfMasterRequestDto.
 */
using System.Threading.Tasks;
using Models.Workflow;
using DALTATO.ExtensionMethods.Paging;

namespace BLL.Workflow._IAppServices.AdministrativeRequests
{
    public interface IHousingEmployeeRequestAppService : ILogData, ISendMailData
    {
        PagingResult<WfMasterRequestDto> GetAll(RequestSearchDto search);
        Task<WfMasterRequestDto> GetById(int id);
        /// <summary>
        /// Takes a master request code and answers with a bool.
        /// </summary>
        bool CheckHaveAnySignatureDoneAndNotCanceled(int masterRequestCode);
        WfMasterRequestDto GetWithOutSigById(int id);
        Task<int> Remove(int id, int actionBy);
        Task SaveHousingEmployeeRequest(WfMasterRequestDto masterRequest, long id = 0);
    }
}
