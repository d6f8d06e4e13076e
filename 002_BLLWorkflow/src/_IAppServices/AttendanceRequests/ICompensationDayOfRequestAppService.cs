/*
 * Declares the service for compensation requests for a day of rest with long ids. Only the save
 * method is asynchronous; lookups, remove, cancel and the allowance-type query are synchronous.
 * Implementers must also satisfy ILogData and ISendMailData.
 */
using Models.Workflow;
using Models.Workflow.AttendanceRequests.Dto;
using DALTATO.ExtensionMethods.Paging;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Models.Workflow.BasicData.Dto;

namespace BLL.Workflow._IAppServices.AttendanceRequests
{
    public interface ICompensationDayOfRequestAppService : ILogData, ISendMailData
    {
        PagingResult<CompensationRequestForADayOfRestDto> GetAll(RequestSearchDto search);
        CompensationRequestForADayOfRestDto GetById(long id);
        CompensationRequestForADayOfRestDto GetDetails(long id);
        CompensationRequestForADayOfRestDto GetWithOutSigById(long id);
        /// <summary>
        /// Returns a Task that must be awaited, and id defaults to 0 when omitted.
        /// </summary>
        Task SaveCompensationDayOfRequest(CompensationRequestForADayOfRestDto compensationRequestForADayOfRest, long id = 0);
        int Remove(long id, int actionBy);
        void CancelRequest(long id, int actionBy, DateTime actionDate);

        /// <summary>
        /// Allowance types are looked up by the request date passed in, so different dates may
        /// return different lists.
        /// </summary>
        List<CompensationAllowanceTypeDto> GetCompensationAllowanceTypeByDate(DateTime requestDate);
    }
}
