/*
 * Declares the day-off change request service with long ids. All members are synchronous. It takes
 * its DTOs from the AdministrativeRequests namespace even though it lives under
 * AttendanceRrequests. Implementers must also satisfy ILogData and ISendMailData.
 */
using Models.Workflow;
using Models.Workflow.AdministrativeRequests.Dto;
using DALTATO.ExtensionMethods.Paging;
using System;

namespace BLL.Workflow._IAppServices.AttendanceRrequests
{
    public interface IChangeDayOffRequestAppService : ILogData, ISendMailData
    {
        PagingResult<ChangeDayoffRequestDto> GetAll(RequestSearchDto search);
        ChangeDayoffRequestDto GetById(long id);
        ChangeDayoffRequestDto GetDetails(long id);
        ChangeDayoffRequestDto GetWithOutSigById(long id);
        /// <summary>
        /// id defaults to 0 when omitted, and nothing is returned.
        /// </summary>
        void SaveChangeDayOffRequest(ChangeDayoffRequestDto penaltyRequest, long id = 0);
        int Remove(long id, int actionBy);
        void CancelRequest(long id, int actionBy, DateTime actionDate);
    }
}
