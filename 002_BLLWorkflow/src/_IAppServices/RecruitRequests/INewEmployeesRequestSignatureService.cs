/*
 * Declares the signature operations for new-employees requests: saving, paged and unpaged queries
 * by user, fetching one signature, and asynchronously listing a request's signatures.
 */
using Models.Workflow;
using Models.Workflow.RecruitRequests.Dto;
using DALTATO.ExtensionMethods.Paging;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BLL.Workflow._IAppServices.RecruitRequests
{
    public interface INewEmployeesRequestSignatureService : ILogData, ISendMailData
    {
        int SaveSignature(NewEmployeesRequestSignatureDto dto);
        PagingResult<NewEmployeesRequestSignatureDto> GetRequestSignaturesByUser
            (RequestSearchDto searchDto);

        /// <summary>
        /// Returns a plain list of request DTOs instead of a PagingResult, even though it takes the
        /// same kind of search DTO.
        /// </summary>
        List<NewEmployeesRequestDto> GetRequestByUser(RequestSearchDto searchDto);
        NewEmployeesRequestSignatureDto GetSignatureById(long newEmployeesRequestSignatureCode);

        Task<List<NewEmployeesRequestSignatureDto>> GetNewEmployeesRequestSignature(long id);
    }
}
