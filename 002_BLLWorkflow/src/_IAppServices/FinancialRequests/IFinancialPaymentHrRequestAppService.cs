/*
 * Declares the HR financial payment request service. Beyond ILogData and ISendMailData it also
 * inherits IMasterRequestCommonAppService. It offers asynchronous detail lookups, synchronous
 * lists of payment types and tracks, employee info, and earlier signature files. It exposes
 * EmployeeInfo from the DAL.Workflow.Models namespace directly in its contract.
 */
using BLL.Workflow._IAppServices.AdministrativeRequests;
using DAL.Workflow.Models;
using Models.Workflow;
using Models.Workflow.BasicData.Dto;
using Models.Workflow.FinancialRequests.Dto;
using DALTATO.ExtensionMethods.Paging;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BLL.Workflow._IAppServices.FinancialRequests
{
    public interface IFinancialPaymentHrRequestAppService : ILogData, IMasterRequestCommonAppService, ISendMailData
    { 
        Task<WfMasterRequestDto> GetDetails(int id);
        Task<WfMasterRequestDto> GetById(int id);
        List<WfTrackDto> GetFinancialPaymentHrRequestTrak();
        /// <summary>
        /// Separate from GetFinancialPaymentType, which takes the same inputs and returns the same
        /// type, so the two differ only in their implementation.
        /// </summary>
        List<FinancialPaymentTypeDto> GetFinancialPaymentTypeRelatedForHr();
        List<FinancialPaymentTypeDto> GetFinancialPaymentType();

        Task<WfMasterRequestDto> GetDetailsWithNavigation(int id);

        /// <summary>
        /// Takes both a signature id and a request id, unlike the non-HR details method, which
        /// takes only the request id.
        /// </summary>
        Task<FinancialPaymentReqtCustomDetailsSignDto> GetFinancialPaymentHRRequestDetailsForSign(int signId, int requestId);
        EmployeeInfo GetEmployeeInfo(int employeeCode);


        /// <summary>
        /// stepNumber is optional and defaults to null when omitted.
        /// </summary>
        List<WfMasterRequestsSignatureFilesDto> GetPreviousMasterRequestsSignatureFiles(int materRequestCode, int? stepNumber = null);
        Task<FinancialPaymentHRReqtCustomDetailsDto> GetFinancialPaymentHRRequestDetails(int requestId);
    }
}
