/*
 * Declares list, lookup, add, edit and remove operations for time sheet requests stored as
 * WfMasterRequestDto, with logging and mail members inherited.
 */
using Models.Workflow;
using DALTATO.ExtensionMethods.Paging;

namespace BLL.Workflow._IAppServices.FinancialRequests
{
    public interface ITimeSheetRequestDetailAppService : ILogData, ISendMailData
    {

        PagingResult<WfMasterRequestDto> GetAll(RequestSearchDto search);
        WfMasterRequestDto GetById(int id);
        WfMasterRequestDto GetDetails(int id);
        WfMasterRequestDto GetWithOutSigById(int id);

        /// <summary>
        /// C# requires an out list to be assigned before a normal return, so callers of Add and
        /// Edit receive a list of EmployeeDto alongside the int result.
        /// </summary>
        int Add(WfMasterRequestDto model, out System.Collections.Generic.List<EmployeeDto> lstMailAddresses);
        int Edit(WfMasterRequestDto model, out System.Collections.Generic.List<EmployeeDto> lstMailAddresses);
        System.Threading.Tasks.Task<int> Remove(int id, int actionBy);
    }
}
