/*
 * Declares the combined vacation request service with long ids. Paging, GetById, GetDetails, save,
 * remove and cancel are asynchronous, while GetWithOutSigById and the config and balance lookups
 * are synchronous. Implementers must also satisfy ILogData and ISendMailData.
 */
using System;
using System.Threading.Tasks;
using Models.Workflow;
using Models.Workflow.AttendanceRequests.Dto;
using DALTATO.ExtensionMethods.Paging;

namespace BLL.Workflow._IAppServices.AttendanceRequests
{
    public interface ICombinedVacationRequestAppService : ILogData, ISendMailData
    {
        Task<PagingResult<CombinedVacationRequestDto>> GetAll(RequestSearchDto search);
        Task<CombinedVacationRequestDto> GetById(long unitNumber);
        Task<CombinedVacationRequestDto> GetDetails(long id);
        CombinedVacationRequestDto GetWithOutSigById(long id);
        /// <summary>
        /// Unlike the other save methods in these services, this one takes no separate id
        /// parameter, only the DTO.
        /// </summary>
        Task SaveVacationRequest(CombinedVacationRequestDto model);
        Task<int> Remove(long unitNumber, int actionBy);
        Task CancelRequest(long id, int actionBy, DateTime actionDate);
        VacationRequestConfigParameter GetCombinedVacationRequestConfigParameter();

        /// <summary>
        /// Takes the request date both as a DateTime and as a Hijri string, plus a date range and
        /// an optional unit number, which may be null.
        /// </summary>
        EmployeeDetailsAndVacationBalance GetEmployeeDetailsAndVacationBalance(int employeeCode, DateTime requestDate,string requestDateHijri, DateTime minFromDate, DateTime maxToDate, double? unitNumber);


    }
    
}
