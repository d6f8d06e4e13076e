/*
 * Routes scholarship request operations to IScholarshipRequestAppService: search, detail and id
 * lookups, plus create, edit and delete. Each action calls the service inside a try block, returns
 * the result through GetOk, and turns any caught exception into the awaited GetProblem response.
 * Before a write, the action stamps audit fields on the incoming WfMasterRequestDto and assigns
 * LogData on the service, and for Post also SendMailData, immediately before the service call.
 * Create and edit return a MasterRequestPostResponseDto that holds the request code and the mail
 * recipient list the service supplies through its out parameter.
 */
using AutoMapper;
using BLL.Workflow._IAppServices.AdministrativeRequests;
using DAL.Workflow;
using FluentValidation;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Models.Workflow;
using SharedKernel.Global;
using SharedKernel.Global.Filters;
using DALTATO.ApiCoreBase;
using DALTATO.Integration;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;

namespace API.Workflow.Controllers
{
    public class ScholarshipRequestController : WorkflowBaseController
    {
        /// <summary>
        /// Service instance whose LogData and SendMailData properties are reassigned by the write
        /// actions before each call.
        /// </summary>
        private readonly IScholarshipRequestAppService _appService;
        public ScholarshipRequestController(IScholarshipRequestAppService appService,
            IConfiguration configuration, IIntegrationManagerForCore integrationManager)
            : base(configuration, integrationManager)
        {
            _appService = appService;
        }

        [HttpGet]
        public IActionResult GetScholarshipRequest()
        {
            // Constant response, with no service call and no authorization attribute.
            return base.GetOk(1);
        }

        [DALTATOAuthorizationAction()]
        [HttpPost]
        [Route("SearchScholarshipRequest")]
        public async Task<IActionResult> SearchScholarshipRequest([FromBody] RequestSearchDto search)
        {
            try
            {
                // Search criteria come from the JSON body; the service call itself is synchronous,
                // and the only await is in the catch.
                var data = _appService.GetAll(search);
                return base.GetOk(data);
            }
            catch (Exception ex)
            {
                return await base.GetProblem(ex);
            }
        }

        [DALTATOAuthorizationAction()]
        [HttpGet]
        [Route("GetDetails/{id}")]
        public async Task<IActionResult> GetDetails(int id)
        {
            try
            {
                var data = _appService.GetDetails(id);
                return base.GetOk(data);
            }
            catch (Exception ex)
            {
                return await base.GetProblem(ex);
            }
        }

        [DALTATOAuthorizationAction()]
        [HttpGet]
        [Route("GetWithOutSigById/{id}")]
        public async Task<IActionResult> GetWithOutSigById(int id)
        {
            try
            {
                var data = _appService.GetWithOutSigById(id);
                return base.GetOk(data);
            }
            catch (Exception ex)
            {
                return await base.GetProblem(ex);
            }
        }

        /// <summary>
        /// Plain id lookup without the DALTATOAuthorizationAction attribute that the GetDetails and
        /// GetWithOutSigById routes carry.
        /// </summary>
        [HttpGet("{id}")]
        public async Task<IActionResult> Get(int id)
        {
            try
            {
                var data = _appService.GetById(id);
                return base.GetOk(data);
            }
            catch (Exception ex)
            {
                return await base.GetProblem(ex);
            }
        }

        [DALTATOAuthorizationAction()]
        [HttpPut("{id}")]
        public async Task<IActionResult> Put(int id, WfMasterRequestDto value)
        {
            // Stamped with the Modify fill option before the try block, so a failure here is not
            // converted by GetProblem.
            value.SetEditAuditProperties(CreateModifyDto.CreateFactory(ActionBy, ActionDate, CreateModifyDto.FillOptions.Modify));
            try
            {
                _appService.LogData = HeaderData.CreateLogData(IPAddress, ActionBy, MenuCode, WinUserName, IsAuditingDataEnabled);

                // The route id takes precedence over any code in the body, so the response code
                // below always equals the URL id.
                value.MasterRequestCode = id;
                // Only LogData is set for Edit; SendMailData is assigned in Post but not here.
                _appService.Edit(value, out List<EmployeeDto> lstMailAddresses);
                var data = new MasterRequestPostResponseDto();
                data.MasterRequestCode = id;
                data.lstMailAddresses = lstMailAddresses;
                return base.GetOk(data);

            }
            catch (Exception ex)
            {
                return await base.GetProblem(ex);
            }
        }

        [DALTATOAuthorizationAction()]
        [HttpPost]
        public async Task<IActionResult> Post([FromBody] WfMasterRequestDto value)
        {
            value.SetAuditProperties(CreateModifyDto.CreateFactory(ActionBy, ActionDate));
            try
            {
                _appService.LogData = HeaderData.CreateLogData(IPAddress, ActionBy, MenuCode, WinUserName, IsAuditingDataEnabled);
                // Mail settings built from IsSendMail and IsGeneralPassword are placed on the
                // service before Add.
                _appService.SendMailData = HeaderData.SendMailData(IsSendMail, IsGeneralPassword);
                _appService.Add(value, out List<EmployeeDto> lstMailAddresses);
                var data = new MasterRequestPostResponseDto();
                // MasterRequestCode is read after Add, so a code that Add sets on the DTO is
                // returned; a null code is reported as 0.
                data.MasterRequestCode = value.MasterRequestCode ?? 0;
                data.lstMailAddresses = lstMailAddresses;
                return base.GetOk(data);
            }
            catch (Exception ex)
            {
                return await base.GetProblem(ex);
            }
        }

        [DALTATOAuthorizationAction()]
        [HttpDelete("{id}")]
        public async Task<IActionResult> Delete(int id)
        {
            try
            {
                _appService.LogData = HeaderData.CreateLogData(IPAddress, ActionBy, MenuCode, WinUserName, IsAuditingDataEnabled);
                // Awaited removal attributed to ActionBy; the response payload is the
                // HttpStatusCode.OK value rather than any entity.
                await _appService.Remove(id, ActionBy);
                return base.GetOk(HttpStatusCode.OK);
            }
            catch (Exception ex)
            {
                return await base.GetProblem(ex);
            }
        }
    }
}
