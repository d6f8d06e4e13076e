/*
 * Declares a scholarship request service on WfMasterRequestDto with int ids. Add and Edit report
 * mail recipients through an out list, and the interface also inherits ISendMailData.
 */
using System.Collections.Generic;
using Models.Workflow;
using DALTATO.ExtensionMethods.Paging;

namespace BLL.Workflow._IAppServices.AdministrativeRequests
{
    public interface IScholarshipRequestAppService : ILogData, ISendMailData
    {
        PagingResult<WfMasterRequestDto> GetAll(RequestSearchDto search);
        WfMasterRequestDto GetById(int id);
        WfMasterRequestDto GetDetails(int id);
        WfMasterRequestDto GetWithOutSigById(int id);
        /// <summary>
        /// The out list must be assigned by the implementation and is returned to the caller next
        /// to the int result.
        /// </summary>
        int Add(WfMasterRequestDto model, out List<EmployeeDto> lstMailAddresses);
        int Edit(WfMasterRequestDto model, out List<EmployeeDto> lstMailAddresses);
        System.Threading.Tasks.Task<int> Remove(int id, int actionBy);
    }
}
