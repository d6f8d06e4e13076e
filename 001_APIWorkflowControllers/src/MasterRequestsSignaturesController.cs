/*
 * Serves the signature side of master workflow requests: request and signature lookups, per-user
 * and history searches, cancelling a request and saving a signature. Read actions pass their
 * argument straight to IMasterRequestsSignatureAppService and wrap the result with GetOk. The two
 * write actions first load log and mail settings, built from inherited header values, onto the
 * service through its ILogData and ISendMailData interfaces, and only then call it. Inside each
 * try, a thrown exception becomes the response from the inherited GetProblem.
 */
using BLL.Workflow._IAppServices;
using DAL.Workflow;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Models.Workflow;
using DALTATO.Integration;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SharedKernel.Global;
using SharedKernel.Global.Filters;

namespace API.Workflow.Controllers
{
    public class MasterRequestsSignaturesController : WorkflowBaseController
    {
        /// <summary>
        /// The single injected service. Write actions also assign per-request LogData and
        /// SendMailData onto this same instance before using it.
        /// </summary>
        private readonly IMasterRequestsSignatureAppService _appServiceSignature;

        public MasterRequestsSignaturesController(IMasterRequestsSignatureAppService appServiceSignature, IConfiguration configuration, IIntegrationManagerForCore integrationManager)
            : base(configuration, integrationManager)
        {
            _appServiceSignature = appServiceSignature;
        }

        [HttpGet]
        [Route("GetRequestById/{id}")]
        public async Task<IActionResult> GetRequestById(int id)
        {
            try
            {
                var result = _appServiceSignature.GetRequestById(id);
                return GetOk(result);
            }
            catch (Exception ex)
            {
                return await GetProblem(ex);
            }
        }
        /// <summary>
        /// Unlike GetRequestById above, this lookup carries the DALTATOAuthorizationAction filter.
        /// </summary>
        [DALTATOAuthorizationAction]
        [HttpGet]
        [Route("GetSignatureById/{id}")]
        public async Task<IActionResult> GetSignatureById(int id)
        {
            try
            {
                var result = _appServiceSignature.GetSignatureById(id);
                return GetOk(result);
            }
            catch (Exception ex)
            {
                return await GetProblem(ex);
            }
        }

        [HttpGet]
        [Route("GetMasterRequestsSignatures/{id}")]
        public async Task<IActionResult> GetMasterRequestsSignatures(int id)
        {
            try
            {
                // One of two actions here whose service call is awaited; the others call the
                // service synchronously.
                var result = await _appServiceSignature.GetMasterRequestsSignatures(id);
                return GetOk(result);
            }
            catch (Exception ex)
            {
                return await GetProblem(ex);
            }
        }

        [DALTATOAuthorizationAction]
        [HttpPost]
        [Route("GetRequestSignaturesByUser")]
        public async Task<IActionResult> GetRequestSignaturesByUser([FromBody] RequestSearchDto search)
        {
            try
            {
                // The same RequestSearchDto shape feeds both this per-user search and
                // GetRequestHistory below, and each goes to its own service method.
                var result = _appServiceSignature.GetRequestSignaturesByUser(search);
                return GetOk(result);
            }
            catch (Exception ex)
            {
                return await GetProblem(ex);
            }
        }

        [DALTATOAuthorizationAction]
        [HttpPost]
        [Route("GetRequestHistory")]
        public async Task<IActionResult> GetRequestHistory([FromBody] RequestSearchDto search)
        {
            try
            {
                var result = _appServiceSignature.GetRequestHistory(search);
                return GetOk(result);
            }
            catch (Exception ex)
            {
                return await GetProblem(ex);
            }
        }

        [DALTATOAuthorizationAction]
        [HttpPost]
        [Route("CancelRequest")]
        public async Task<IActionResult> CancelRequest([FromBody] WfMasterRequestDto value)
        {
            // Stamps audit fields from the inherited ActionBy and ActionDate with the
            // CreateEditAudit option. Because this runs before the try, a failure here, such as a
            // null body, is not routed through GetProblem.
            value.SetAuditProperties(CreateModifyDto.CreateFactory(ActionBy, ActionDate, CreateModifyDto.FillOptions.CreateEditAudit));
            // Both casts require the service to also implement ILogData and ISendMailData;
            // otherwise the InvalidCastException is caught below. The values are assigned before
            // CancelRequest so that they are already on the service when it runs.
            try
            {
                ((ILogData)_appServiceSignature).LogData = HeaderData.CreateLogData(IPAddress, ActionBy, MenuCode, WinUserName, IsAuditingDataEnabled);

                ((ISendMailData)_appServiceSignature).SendMailData = HeaderData.SendMailData(IsSendMail, IsGeneralPassword);

                _appServiceSignature.CancelRequest(value, out List<EmployeeDto> lstMailAddresses);
                // The response body is the mail-address list that CancelRequest fills through its
                // out parameter, not the cancelled request.
                return GetOk(lstMailAddresses);
            }
            catch (Exception ex)
            {
                return await GetProblem(ex);
            }
        }
        [DALTATOAuthorizationAction]
        [HttpPost]
        [Route("SaveSignature")]
        public async Task<IActionResult> SaveSignature([FromBody] WfMasterRequestsSignatureDto value)
        {
            try
            {
                ((ILogData)_appServiceSignature).LogData = HeaderData.CreateLogData(IPAddress, ActionBy, MenuCode, WinUserName, IsAuditingDataEnabled);

                ((ISendMailData)_appServiceSignature).SendMailData = HeaderData.SendMailData(IsSendMail, IsGeneralPassword);

                // Returns the integer the service produces. Unlike CancelRequest, this action
                // stamps no audit fields on the DTO.
                int result = await _appServiceSignature.SaveSignature(value);
                return GetOk(result);
            }
            catch (Exception ex)
            {
                return await GetProblem(ex);
            }
        }

        [HttpGet]
        [Route("CheckHaveAnySignatureDone")]
        public async Task<IActionResult> CheckHaveAnySignatureDone(int masterRequestCode)
        {
            try
            {
                // Takes masterRequestCode from the query string rather than the route, unlike the
                // id-based lookups above.
                var result = _appServiceSignature.CheckHaveAnySignatureDone(masterRequestCode);
                return GetOk(result);
            }
            catch (Exception ex)
            {
                return await GetProblem(ex);
            }
        }

        [HttpGet]
        [Route("GetPreviousSignatureDone")]
        public async Task<IActionResult> GetPreviousSignatureDone(int masterRequestCode)
        {
            try
            {
                // The endpoint name differs from the service method: the masterRequestCode query
                // value is what GetPrevSignatureById receives.
                var result = _appServiceSignature.GetPrevSignatureById(masterRequestCode);
                return GetOk(result);
            }
            catch (Exception ex)
            {
                return await GetProblem(ex);
            }
        }
    }
}
