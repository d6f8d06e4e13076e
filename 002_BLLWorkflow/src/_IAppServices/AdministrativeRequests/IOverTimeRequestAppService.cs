/*
 * Declares the overtime request service, keyed by long ids. It covers an async paged search and
 * reads, save, remove, and cancel with an action date. It also returns the overtime type for an
 * employee, date and time span, and runs a check on an hour count.
 */
using System;
using System.Threading.Tasks;
using Models.Workflow;
using Models.Workflow.AdministrativeRequests.Dto;
using Models.Workflow.BasicData.Dto;
using DALTATO.ExtensionMethods.Paging;

namespace BLL.Workflow._IAppServices.AdministrativeRequests
{
    public interface IOverTimeRequestAppService : ILogData, ISendMailData
    {
        Task<PagingResult<OverTimeRequestDto>> GetAll(RequestSearchDto search);
        Task<OverTimeRequestDto> GetDetails(long id);
        Task<OverTimeRequestDto> GetById(long id);
        OverTimeRequestDto GetWithOutSigById(long id);
        int Remove(long id, int actionBy);
        Task SaveOverTimeRequest(OverTimeRequestDto overTimeRequest, long id);
        void CancelRequest(long id, int actionBy, DateTime actionDate);
        /// <summary>
        /// The times are passed as strings, with a separate isNextDay flag; the employee code and
        /// date may be null.
        /// </summary>
        OverTimeTypeDto GetOvertimeType(int? employeecode, DateTime? overtimeDate, string stringTimeFrom, string stringTimeTo, bool isNextDay);
        bool CheckOverTimeHoursForChangeTrack(double? hourCount);
    }
}
