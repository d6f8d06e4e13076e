/*
 * Declares the air ticket request service. It covers a paged search, reads by id with or without
 * signatures, and save, remove and cancel. It also looks up the tickets an employee consumed from
 * a given date, and ILogData and ISendMailData add the caller's log and mail values.
 */
using System;
using System.Threading.Tasks;
using Models.Workflow;
using Models.Workflow.AdministrativeRequests.Dto;
using DALTATO.ExtensionMethods.Paging;

namespace BLL.Workflow._IAppServices.AdministrativeRequests
{
    public interface IAirTicketRequestAppService : ILogData, ISendMailData
    {
        PagingResult<AirTicketRequestDto> GetAll(RequestSearchDto search);
        Task<AirTicketRequestDto> GetDetails(int id);
        Task<AirTicketRequestDto> GetById(int id);
        AirTicketRequestDto GetWithOutSigById(int id);
        Task<int> Remove(int id, int actionBy);
        Task SaveAirTicketRequest(AirTicketRequestDto airTicketRequest, int id = 0);
        void CancelRequest(int id, int actionBy, DateTime actionDate);
        SaveAirTicketDto GetConsumedAirTicketRequest(int employeeCode, DateTime ticketFromDate);
    }
}
