/*
 * Declares the introduction letter request service. It covers a paged search, reads, and remove
 * and save of WfMasterRequestDto, and returns the letter types and authorities to pick from. A
 * separate email call takes the request id and the acting user.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Models.Workflow;
using Models.Workflow.BasicData.Dto;
using DALTATO.ExtensionMethods.Paging;

namespace BLL.Workflow._IAppServices.AdministrativeRequests
{
    public interface IIntroductionletterRequestAppService : ILogData, ISendMailData
    {
        PagingResult<WfMasterRequestDto> GetAll(RequestSearchDto search);
        Task<WfMasterRequestDto> GetDetails(int id);
        Task<WfMasterRequestDto> GetById(int id);
        WfMasterRequestDto GetWithOutSigById(int id);
        Task<int> Remove(int id, int actionBy);
        List<letterTypeDto> GetletterTypes();
        List<LetterAuthorityDto> GetLetterAuthorities();
        Task SendEmailAfterApprovingRequest(int id, int actionBy);
        /// <summary>
        /// Unlike the other save methods in these services, it takes no id parameter.
        /// </summary>
        Task SaveIntroductionletterRequest(WfMasterRequestDto masterRequest);
    }
}
