/*
 * Declares the loan request service with long ids. Everything is synchronous except the save, and
 * there is also a salary-total lookup. Implementers must also satisfy ILogData and ISendMailData.
 */
using Models.Workflow;
using Models.Workflow.FinancialRequests.Dto;
using DALTATO.ExtensionMethods.Paging;
using System;
using System.Threading.Tasks;

namespace BLL.Workflow._IAppServices.FinancialRequests
{
    public interface ILoanRequestAppService : ILogData, ISendMailData
    {
        PagingResult<LoanRequestDto> GetAll(RequestSearchDto search);
        LoanRequestDto GetById(long id); 
        LoanRequestDto GetDetails(long id);
        LoanRequestDto GetWithOutSigById(long id);
        /// <summary>
        /// Returns a Task that must be awaited, and id defaults to 0 when omitted.
        /// </summary>
        Task SaveLoanRequest(LoanRequestDto permissionRequest, long id = 0);
        int Remove(long id, int actionBy);
        void CancelRequest(long id, int actionBy, DateTime actionDate);
        /// <summary>
        /// The result is nullable, so callers must handle a null value as well as a number.
        /// </summary>
        double? GetTotalSalaryForEmployee(int loanTypeCode, int employeeId);
        
    }
}
