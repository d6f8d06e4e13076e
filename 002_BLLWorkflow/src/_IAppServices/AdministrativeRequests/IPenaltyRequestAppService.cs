/*
 * Declares the penalty request service: paged listing, three kinds of lookup by long id, save,
 * remove and cancel. Implementers must also satisfy ILogData and ISendMailData.
 */
using Models.Workflow;
using Models.Workflow.AdministrativeRequests.Dto;
using DALTATO.ExtensionMethods.Paging;
using System;



namespace BLL.Workflow._IAppServices.AdministrativeRequests
{
    public interface IPenaltyRequestAppService : ILogData, ISendMailData
    {
        PagingResult<PenaltyRequestDto> GetAll(RequestSearchDto search);
        PenaltyRequestDto GetById(long id);
        PenaltyRequestDto GetDetails(long id);
        PenaltyRequestDto GetWithOutSigById(long id);
        /// <summary>
        /// When the caller omits id it defaults to 0.
        /// </summary>
        void SavePenaltyRequest(PenaltyRequestDto penaltyRequest, long id = 0);
        int Remove(long id, int actionBy);
        /// <summary>
        /// The actor and the action date are passed in, so the caller decides which date is
        /// recorded.
        /// </summary>
        void CancelRequest(long id, int actionBy, DateTime actionDate);

    }
}
