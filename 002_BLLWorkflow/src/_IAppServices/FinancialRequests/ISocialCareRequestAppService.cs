/*
 * Declares the contract for social care requests built on WfMasterRequestDto, mixing awaited
 * reads, removal and save with synchronous lookups. Employee eligibility data is fetched per care
 * type and year.
 */
using Models.Workflow;
using DALTATO.ExtensionMethods.Paging;
using System.Threading.Tasks;

namespace BLL.Workflow._IAppServices.FinancialRequests
{
    public interface ISocialCareRequestAppService : ILogData, ISendMailData
    {
        Task<PagingResult<WfMasterRequestDto>> GetAll(RequestSearchDto search);
        Task<WfMasterRequestDto> GetById(int id);
        Task<WfMasterRequestDto> GetDetails(int id);

        /// <summary>
        /// masterRequestCode is nullable, so callers may pass null when no master request code is
        /// supplied.
        /// </summary>
        SocialCareEmpCheckDataDto GetEmpDataBySocialCareTypeCode(int employeeCode, int socialCareTypeCode,
            int? masterRequestCode, int year);

        WfMasterRequestDto GetWithOutSigById(int id);
        Task<int> Remove(int id, int actionBy);
        Task SaveSocialCareRequest(WfMasterRequestDto masterRequestDto, long id = 0);

    }
}
