/*
 * Declares the medical insurance request service. It returns the request statuses to choose from
 * and covers a paged search, reads, and add, edit, save and remove of WfMasterRequestDto.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Models.Workflow;
using Models.Workflow.AdministrativeRequests.Dto;
using DALTATO.ExtensionMethods.Paging;

namespace BLL.Workflow._IAppServices.AdministrativeRequests
{
    public interface IMedicalInsuranceRequestAppService : ILogData, ISendMailData
    {
        List<MedicalInsuranceRequestStatusDto> GetMedicalInsuranceRequestStatus();
        PagingResult<WfMasterRequestDto> GetAll(RequestSearchDto search);
        Task<WfMasterRequestDto> GetDetails(int id);
        Task<WfMasterRequestDto> GetById(int id);
        WfMasterRequestDto GetWithOutSigById(int id);
        /// <summary>
        /// Add and Edit return an int and must assign an out list of EmployeeDto.
        /// </summary>
        int Add(WfMasterRequestDto model, out List<EmployeeDto> lstMailAddresses);
        int Edit(WfMasterRequestDto model, out List<EmployeeDto> lstMailAddresses);
        /// <summary>
        /// id is a long defaulting to 0.
        /// </summary>
        Task SaveMedicalInsuranceRequest(WfMasterRequestDto masterRequest, long id = 0);
        Task<int> Remove(int id, int actionBy);
    }
}
