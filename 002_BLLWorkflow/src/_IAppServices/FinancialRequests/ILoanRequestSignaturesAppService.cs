/*
 * Declares the operations for signatures on loan requests: saving one, paging a user's signatures
 * from a search, fetching one by id, listing a request's signatures and returning request history.
 * Implementers must also provide the ILogData and ISendMailData members.
 */
using Models.Workflow;
using Models.Workflow.FinancialRequests.Dto;
using DALTATO.ExtensionMethods.Paging;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BLL.Workflow._IAppServices.FinancialRequests
{
    public interface ILoanRequestSignaturesAppService :
        ILogData, ISendMailData
    {
        int SaveSignature(LoanRequestSignatureDto dto);
        PagingResult<LoanRequestSignatureDto> GetRequestSignaturesByUser(RequestSearchDto search);
        LoanRequestSignatureDto GetSignatureById(long permissionRequestSignatureId);

        /// <summary>
        /// This is the only asynchronous member here, so callers must await the Task to see its
        /// list or any failure.
        /// </summary>
        Task<List<LoanRequestSignatureDto>> GetLoanRequestsSignatures(long id);
        List<LoanRequestDto> GetRequestHistory(RequestSearchDto requestSearchModel);

    }
}
