/*
 * Declares the bonus request service, mostly asynchronous, on WfMasterRequestDto with int ids,
 * plus a bonus details DTO. Implementers must also satisfy ILogData and ISendMailData.
 */
using Models.Workflow;
using Models.Workflow.FinancialRequests.Dto;
using DALTATO.ExtensionMethods.Paging;
using System.Threading.Tasks;

namespace BLL.Workflow._IAppServices.FinancialRequests
{
    public interface IBonusesRequestAppService : ILogData, ISendMailData
    {
        Task<PagingResult<WfMasterRequestDto>> GetAll(RequestSearchDto search);
        Task<WfMasterRequestDto> GetById(int id);
        Task<BonusRequestDetailsDto> GetDetails(int id);
        Task<WfMasterRequestDto> GetDetailsNavigation(int id);
        Task<int> Remove(int id, int actionBy);
        /// <summary>
        /// The only synchronous member here; it returns the track for an employee and request type
        /// pair.
        /// </summary>
        WfTrackDto GetEmployeeTrack(int employeeId, int requestTypeId);
        /// <summary>
        /// Needs both the signature id and the request id.
        /// </summary>
        Task<BonusRequestCustomDetailsSignDto> GetBonusRequestDetailsForSign(int signId, int requestId);
        /// <summary>
        /// id is a long that defaults to 0, even though the other members take int ids.
        /// </summary>
        Task SaveBonusesRequest(WfMasterRequestDto masterRequestDto, long id = 0);
    }
}
