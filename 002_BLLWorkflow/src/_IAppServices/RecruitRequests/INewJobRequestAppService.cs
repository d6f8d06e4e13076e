/*
 * Declares the contract for new job requests over WfMasterRequestDto, including a separate async
 * details read named for the front end and a read of the request's conditions. Mail and logging
 * members are inherited.
 */
using Models.Workflow;
using Models.Workflow.RecruitRequests.Dto;
using DALTATO.ExtensionMethods.Paging;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BLL.Workflow._IAppServices.RecruitRequests
{
    public interface INewJobRequestAppService : ILogData, ISendMailData
    {
        PagingResult<WfMasterRequestDto> GetAll(RequestSearchDto search);
        Task<WfMasterRequestDto> GetById(int id);
        WfMasterRequestDto GetWithOutSigById(int id);
        Task<WfMasterRequestDto> GetDetailsForNewJobFront(int id);

        Task<int> Remove(int id, int actionBy);
        Task<WfMasterRequestDto> GetDetails(int id);
        Task SaveNewJobRequest(WfMasterRequestDto masterRequest, long id = 0);
        /// <summary>
        /// masterRequestCode is nullable, and the result is a list of NewJobRequestConditionDto.
        /// </summary>
        List<NewJobRequestConditionDto> GetConditionRead(int? masterRequestCode);
    }
}
