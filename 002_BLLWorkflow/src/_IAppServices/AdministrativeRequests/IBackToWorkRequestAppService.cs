/*
 * Declares the back-to-work request service over WfMasterRequestDto: paged search, reads by id,
 * add, edit, remove and save, plus the caller's log and mail values.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Models.Workflow;
using DALTATO.ExtensionMethods.Paging;

namespace BLL.Workflow._IAppServices.AdministrativeRequests
{
    public interface IBackToWorkRequestAppService : ILogData, ISendMailData
    {
        PagingResult<WfMasterRequestDto> GetAll(RequestSearchDto search);
        WfMasterRequestDto GetDetails(int id);
        WfMasterRequestDto GetById(int id);
        WfMasterRequestDto GetWithOutSigById(int id);
        /// <summary>
        /// Add and Edit return an int and must assign the out list of EmployeeDto.
        /// </summary>
        int Add(WfMasterRequestDto model, out List<EmployeeDto> lstMailAddresses);
        int Edit(WfMasterRequestDto model, out List<EmployeeDto> lstMailAddresses);
        Task<int> Remove(int id, int actionBy);
        /// <summary>
        /// id is a long defaulting to 0, while the other methods take int ids.
        /// </summary>
        Task SaveBackToWorkRequest(WfMasterRequestDto masterRequest, long id = 0);
    }
}
