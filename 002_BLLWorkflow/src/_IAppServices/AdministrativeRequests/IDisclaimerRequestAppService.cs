using System.Collections.Generic;
using DAL.Workflow;
using Models.Workflow;
using Models.Workflow.AdministrativeRequests.Dto;

namespace BLL.Workflow._IAppServices.AdministrativeRequests
{
    /// <summary>
    /// Opens the disclaimer request that a resignation or a vacation leads to.
    /// </summary>
    public interface IDisclaimerRequestAppService : ILogData, ISendMailData
    {
        List<EmployeeDto> SaveDisclaimerRequest(DisclaimerRequestDto disclaimerRequestDto, RequestType requestType);
    }
}
