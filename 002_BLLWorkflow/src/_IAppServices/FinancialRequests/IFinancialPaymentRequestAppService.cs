/*
 * Declares the financial payment request service with int ids: asynchronous paging, lookups,
 * remove and save, plus synchronous lookups for the signature-free request and for employee info.
 * Implementers must also satisfy ILogData and ISendMailData.
 */
using DAL.Workflow.Models;
using Models.Workflow;
using Models.Workflow.FinancialRequests.Dto;
using DALTATO.ExtensionMethods.Paging;
using System.Threading.Tasks;

namespace BLL.Workflow._IAppServices.FinancialRequests
{ 
    public interface IFinancialPaymentRequestAppService : ILogData, ISendMailData
    { 

        Task<PagingResult<WfMasterRequestDto>> GetAll(RequestSearchDto search);
        Task<WfMasterRequestDto> GetById(int id);
        Task<WfMasterRequestDto> GetDetails(int id);
        /// <summary>
        /// A third asynchronous variant beside GetById and GetDetails, all returning the same DTO
        /// type.
        /// </summary>
        Task<WfMasterRequestDto> GetDetailsForFront(int id);
        WfMasterRequestDto GetWithOutSigById(int id);
        Task<int> Remove(int id, int actionBy);
        /// <summary>
        /// Returns the DAL-level EmployeeInfo type for an employee code.
        /// </summary>
        EmployeeInfo GetEmployeeInfoAndFoundationName(int employeeCode);
        Task<FinancialPaymentReqtCustomDetailsSignDto> FinancialPaymentRequestDetailsForSignByReqId(int requestId);

        /// <summary>
        /// id is a long that defaults to 0, even though the other members take int ids.
        /// </summary>
        Task SaveFinancialPaymentRequest(WfMasterRequestDto masterRequestDto, long id = 0);
    }
}
