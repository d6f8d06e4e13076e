/*
 * Declares a reimbursement request service on WfMasterRequestDto. Unlike its sibling services it
 * inherits only ILogData, and Add and Edit return mail recipients through an out list.
 */
using System.Collections.Generic;
using Models.Workflow;
using DALTATO.ExtensionMethods.Paging;



namespace BLL.Workflow._IAppServices.AdministrativeRequests
{
    public interface IReimbursementRequestAppService : ILogData
    {
        PagingResult<WfMasterRequestDto> GetAll(RequestSearchDto search);
        WfMasterRequestDto GetById(int id);
        WfMasterRequestDto GetDetails(int id);
        WfMasterRequestDto GetWithOutSigById(int id);
        /// <summary>
        /// lstMailAddresses is an out parameter, so an implementation must assign it before
        /// returning, and the caller receives it along with the int result.
        /// </summary>
        int Add(WfMasterRequestDto model, out List<EmployeeDto> lstMailAddresses);
        int Edit(WfMasterRequestDto model, out List<EmployeeDto> lstMailAddresses);
        System.Threading.Tasks.Task<int> Remove(int id, int actionBy);
    }
}
