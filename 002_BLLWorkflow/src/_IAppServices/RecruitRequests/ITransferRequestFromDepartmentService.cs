/*
 * Declares the contract for transfer requests from a department over WfMasterRequestDto. Besides
 * paging, lookups, removal and save, it reads condition lists by request id or by position code,
 * and builds a request prefilled with employee info and track for a given employee and request
 * type.
 */
using Models.Workflow;
using DALTATO.ExtensionMethods.Paging;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BLL.Workflow._IAppServices.RecruitRequests
{
    public interface ITransferRequestFromDepartmentService : ILogData, ISendMailData
    {
        PagingResult<WfMasterRequestDto> GetAll(RequestSearchDto search);
        WfMasterRequestDto GetById(int id);
        WfMasterRequestDto GetDetails(int id);
        WfMasterRequestDto GetWithOutSigById(int id);
        Task<int> Remove(int id, int actionBy);

        /// <summary>
        /// This save takes an int for the acting requester rather than an id with a default, and
        /// returns a bare Task.
        /// </summary>
        Task SaveTransferRequestFromDepartment(WfMasterRequestDto masterRequest, int actionByRequest);
        List<MasterRequestsConditionDto> GetRequestsConditionById(int id);
        /// <summary>
        /// positionCode is a string and masterRequestCode is nullable.
        /// </summary>
        List<MasterRequestsConditionDto> GetPositionConditionRead(string positionCode,
            int? masterRequestCode);

        WfMasterRequestDto GetRequestDataEmpInfoAndTrack(int employeeCode, int requestTypeId);
    }
}
