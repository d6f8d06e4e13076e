/*
 * Declares the residence request service. Its create, edit, remove and detail operations are
 * asynchronous, while lookups for residence types, print data, fee types, nationalities and
 * establishments, tracks and employees are synchronous. Implementers must also satisfy ILogData
 * and ISendMailData.
 */
using Models.Workflow;
using Models.Workflow.AdministrativeRequests.Dto;
using DALTATO.ExtensionMethods.Paging;
using System.Collections.Generic;

namespace BLL.Workflow._IAppServices.AdministrativeRequests
{
    public interface IResidenceRequestAppService : ILogData, ISendMailData
    {
        PagingResult<WfMasterRequestDto> GetAll(RequestSearchDto search);
        WfMasterRequestDto GetWithOutSigById(int id);

        /// <summary>
        /// Add and Edit return Task&lt;int&gt; here, unlike the synchronous Add and Edit of most
        /// other master-request services.
        /// </summary>
        System.Threading.Tasks.Task<int> Add(WfMasterRequestDto model);

        System.Threading.Tasks.Task<int> Edit(WfMasterRequestDto model);

        System.Threading.Tasks.Task<int> Remove(int id, int actionBy);

        System.Threading.Tasks.Task<WfMasterRequestDto> GetDetails(int id);
        /// <summary>
        /// Has the same return type as GetDetails, so the signature alone does not show what
        /// differs between the two.
        /// </summary>
        System.Threading.Tasks.Task<WfMasterRequestDto> GetDetailsWithNavigation(int id);

        System.Threading.Tasks.Task<WfMasterRequestDto> GetById(int id);
        /// <summary>
        /// The BasicData DTO types are fully qualified because that namespace is not imported in
        /// this file.
        /// </summary>
        List<Models.Workflow.BasicData.Dto.ResidenceTypeDto> GetResidenceType();

        ResidenceTypesAndRequestPrintDto GetResidenceTypeAndRequestPrint(int id);
        ResidencyFeesNationalitiesEstablishment ResidencyFeesNationalitiesEstablishment();

        List<Models.Workflow.BasicData.Dto.TypeResidencyFeesDto> GetTypeResidencyFee(); 
        /// <summary>
        /// Takes the employee and the residence type codes and returns a single track DTO for that
        /// pair.
        /// </summary>
        Models.Workflow.WfTrackDto GetTrackForResidenceType(int employeeCode, int residenceTypeCode);

        /// <summary>
        /// Takes a user code separately from the search object; both are needed to build the
        /// employee list.
        /// </summary>
        List<EmployeeDto> GetEmployeeByDivisionAndResidenceType(int userCode, SearchEmployeeResidenceDto search);
    }
}
