/*
 * Handles time-sheet workflow requests through ITimeSheetRequestDetailAppService: search, detail
 * and signature-free lookups, plus create, edit and delete. Post and Put stamp audit fields on the
 * WfMasterRequestDto and push log and mail settings onto the service through its ILogData and
 * ISendMailData interfaces. They then call Add or Edit, which hand back mail addresses through an
 * out list. Delete sets only the log data before awaiting Remove, and exceptions inside each try
 * become the inherited GetProblem response.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using BLL.Workflow._IAppServices;
using BLL.Workflow._IAppServices.FinancialRequests;
using DAL.Workflow;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Models.Workflow;
using Models.Workflow.FinancialRequests;
using DALTATO.Integration;
using SharedKernel.Global;
using SharedKernel.Global.Filters;
namespace API.Workflow.Controllers
{
    public class TimeSheetRequestController : WorkflowBaseController
    {
        /// <summary>
        /// Shared by all actions. Write actions set LogData and, except Delete, SendMailData on
        /// this instance before each call.
        /// </summary>
        private readonly ITimeSheetRequestDetailAppService _appService;

        public TimeSheetRequestController(ITimeSheetRequestDetailAppService appService, IConfiguration configuration, IIntegrationManagerForCore integrationManager)
            : base(configuration, integrationManager)
        {
            _appService = appService;
        }
        [HttpGet]
        public IActionResult GetTimeSheetRequest()
        {
            // Returns the constant 1 without touching the service.
            return GetOk(1);
        }

        [DALTATOAuthorizationAction]
        [HttpPost]
        [Route("SearchTimeSheetRequest")]
        public async Task<IActionResult> SearchTimeSheetRequest([FromBody] RequestSearchDto search)
        {
            try
            {
                // The search DTO goes to the service's GetAll unchanged, so any filtering or
                // paging is decided there.
                var result = _appService.GetAll(search);
                return GetOk(result);
            }
            catch (Exception ex)
            {
                return await GetProblem(ex);
            }
        }

        [DALTATOAuthorizationAction]
        [HttpGet]
        [Route("GetDetails/{id}")]
        public async Task<IActionResult> GetDetails(int id)
        {
            try
            {
                var result = _appService.GetDetails(id);
                return GetOk(result);
            }
            catch (Exception ex)
            {
                return await GetProblem(ex);
            }
        }
        [DALTATOAuthorizationAction]
        [HttpGet]
        [Route("GetWithOutSigById/{id}")]
        public async Task<IActionResult> GetWithOutSigById(int id)
        {
            try
            {
                // Takes the same id argument as GetDetails but is routed to the service's
                // GetWithOutSigById method.
                var result = _appService.GetWithOutSigById(id);
                return GetOk(result);
            }
            catch (Exception ex)
            {
                return await GetProblem(ex);
            }
        }
        [HttpGet("{id}")]
        public async Task<IActionResult> Get(int id)
        {
            try
            {
                var result = _appService.GetById(id);
                return GetOk(result);
            }
            catch (Exception ex)
            {
                return await GetProblem(ex);
            }
        }

        [DALTATOAuthorizationAction]
        [HttpPut("{id}")]
        public async Task<IActionResult> Put(int id, WfMasterRequestDto value)
        {
            // Uses SetEditAuditProperties with FillEditAudit, whereas Post uses SetAuditProperties
            // with CreateEditAudit. Because this runs outside the try, a failure here bypasses
            // GetProblem.
            value.SetEditAuditProperties(CreateModifyDto.CreateFactory(ActionBy, ActionDate, CreateModifyDto.FillOptions.FillEditAudit));
            try
            {
                ((ILogData)_appService).LogData = HeaderData.CreateLogData(IPAddress, ActionBy, MenuCode, WinUserName, IsAuditingDataEnabled);
                ((ISendMailData)_appService).SendMailData = HeaderData.SendMailData(IsSendMail, IsGeneralPassword);
                // The route id overwrites any MasterRequestCode in the body, so a PUT to .../15
                // edits request 15 whatever code the body carries.
                value.MasterRequestCode = id;
                _appService.Edit(value, out List<EmployeeDto> lstMailAddresses);
                // Echoes the route id together with the mail addresses that Edit produced.
                return GetOk(new MasterRequestPostResponseDto
                {
                    MasterRequestCode = id,
                    lstMailAddresses = lstMailAddresses
                });
            }
            catch (Exception ex)
            {
                return await GetProblem(ex);
            }
        }

        [DALTATOAuthorizationAction]
        [HttpPost]
        public async Task<IActionResult> Post([FromBody] WfMasterRequestDto value)
        {
            value.SetAuditProperties(CreateModifyDto.CreateFactory(ActionBy, ActionDate, CreateModifyDto.FillOptions.CreateEditAudit));
            try
            {
                ((ILogData)_appService).LogData = HeaderData.CreateLogData(IPAddress, ActionBy, MenuCode, WinUserName, IsAuditingDataEnabled);

                ((ISendMailData)_appService).SendMailData = HeaderData.SendMailData(IsSendMail, IsGeneralPassword);

                _appService.Add(value, out List<EmployeeDto> lstMailAddresses);
                return GetOk(new MasterRequestPostResponseDto
                {
                    MasterRequestCode = value.MasterRequestCode ?? 0,
                    lstMailAddresses = lstMailAddresses
                });
            }
            catch (Exception ex)
            {
                return await GetProblem(ex);
            }
        }

        [DALTATOAuthorizationAction]
        [HttpDelete("{id}")]
        public async Task<IActionResult> Delete(int id)
        {
            try
            {
                ((ILogData)_appService).LogData = HeaderData.CreateLogData(IPAddress, ActionBy, MenuCode, WinUserName, IsAuditingDataEnabled);
                // Remove is awaited and receives the inherited ActionBy along with the id.
                await _appService.Remove(id, ActionBy);
                // The payload is the HttpStatusCode.OK enum value itself, wrapped by GetOk.
                return GetOk(HttpStatusCode.OK);
            }
            catch (Exception ex)
            {
                return await GetProblem(ex);
            }
        }
    }
}
