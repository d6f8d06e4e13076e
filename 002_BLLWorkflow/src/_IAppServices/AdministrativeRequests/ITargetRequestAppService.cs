/*
 * Declares the target request service: the common master-request operations plus lookups for
 * achievement statuses and an employee's measure category codes, and a separate update operation.
 * Implementers must also satisfy ILogData and ISendMailData.
 */
using System.Collections.Generic;
using Models.Workflow;
using Models.Workflow.AdministrativeRequests.Dto;
using DALTATO.ExtensionMethods.Paging;


namespace BLL.Workflow._IAppServices.AdministrativeRequests
{
    public interface ITargetRequestAppService : ILogData, ISendMailData
    {
        PagingResult<WfMasterRequestDto> GetAll(RequestSearchDto search);
        WfMasterRequestDto GetById(int id);
        WfMasterRequestDto GetDetails(int id);
        WfMasterRequestDto GetWithOutSigById(int id);
        int Add(WfMasterRequestDto model);
        int Edit( WfMasterRequestDto model);
        System.Threading.Tasks.Task<int> Remove(int id, int actionBy);

        List<TargetAchievementStatusDto> GetAchievementStatus();

        /// <summary>
        /// Returns raw int codes rather than DTOs, one list per employee code.
        /// </summary>
        List<int> GetMeasureCategoryCodesByEmployee(int employeeCode);

        /// <summary>
        /// Declared separately from Edit even though both take the same DTO and return an int, so
        /// check which one a caller needs.
        /// </summary>
        int UpdateTargetRequest(WfMasterRequestDto model);
    }
}
