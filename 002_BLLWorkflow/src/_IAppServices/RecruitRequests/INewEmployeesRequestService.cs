/*
 * Declares the contract for new-employees requests, keyed by long ids: paging, three lookups,
 * save, a user lookup by location and group, async remove and cancel. ILogData and ISendMailData
 * are inherited.
 */
using Models.Workflow;
using Models.Workflow.RecruitRequests.Dto;
using DALTATO.ExtensionMethods.Paging;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BLL.Workflow._IAppServices.RecruitRequests
{
    public interface INewEmployeesRequestService : ILogData, ISendMailData
    {
        PagingResult<NewEmployeesRequestDto> GetAll(RequestSearchDto search);
        NewEmployeesRequestDto GetById(long id);
        NewEmployeesRequestDto GetDetails(long id);
        NewEmployeesRequestDto GetWithOutSigById(long id);

        /// <summary>
        /// Unlike the other save methods in this document, id has no default here, and the caller
        /// supplies the acting user's code directly.
        /// </summary>
        void SaveNewEmployeesRequest(NewEmployeesRequestDto newEmployeesRequest, long id, int actioBy);
        /// <summary>
        /// groupCode is nullable, while locationCode and userCode are required.
        /// </summary>
        List<SecurityUserDto> FindUsersByGroup(int locationCode, int userCode, int? groupCode);

        Task<int> Remove(long id, int actionBy);
        void CancelRequest(long id, int actionBy, DateTime actionDate);
    }
}
