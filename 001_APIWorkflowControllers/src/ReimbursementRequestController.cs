/*
 * Exposes HTTP endpoints for reimbursement requests by passing each call straight to the injected
 * IReimbursementRequestAppService and wrapping its result with GetOk. Every action except the
 * fixed-value GET runs its service call inside a try block and turns any caught exception into the
 * awaited GetProblem result. Write actions first stamp audit properties on the incoming DTO and
 * then assign LogData on the service instance, so that assignment has to come before each Add,
 * Edit or Remove call. Add and Edit hand back mail recipients through an out list, which is copied
 * into the response.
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
    public class ReimbursementRequestController : DALTATOControllerBaseController
    {
        /// <summary>
        /// Injected app service that does all lookup and persistence work; its LogData property is
        /// overwritten by every write action just before the service call.
        /// </summary>
        private readonly IReimbursementRequestAppService _appService;
        public ReimbursementRequestController(IReimbursementRequestAppService appService,
            IConfiguration configuration, IIntegrationManagerForCore integrationManager)
            : base(configuration, integrationManager)
        {
            _appService = appService;
        }

        [HttpGet]
        public IActionResult GetReimbursementRequest()
        {
            // Returns the constant 1 without calling the service and without the
            // DALTATOAuthorizationAction attribute the other actions carry.
            return base.GetOk(1);
        }

        [DALTATOAuthorizationAction()]
        [HttpPost]
        [Route("SearchReimbursementRequest")]
        public async Task<IActionResult> SearchReimbursementRequest([FromBody] RequestSearchDto search)
        {
            try
            {
                // GetAll is called synchronously; the method is async only so the catch block can
                // await GetProblem.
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
        /// Unlike GetDetails and GetWithOutSigById, this id lookup has no
        /// DALTATOAuthorizationAction attribute.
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
            // Modify-only audit stamp built from ActionBy and ActionDate; it runs before the try
            // block, so an exception thrown here does not go through GetProblem.
            value.SetEditAuditProperties(CreateModifyDto.CreateFactory(ActionBy, ActionDate, CreateModifyDto.FillOptions.Modify));
            try
            {
                _appService.LogData = HeaderData.CreateLogData(IPAddress, ActionBy, MenuCode, WinUserName, IsAuditingDataEnabled);
                // The route id overrides whatever MasterRequestCode the body carried, e.g. PUT
                // .../5 with a body code of 7 edits request 5.
                value.MasterRequestCode = id;
                List<EmployeeDto> lstMailAddresses = null;
                // Edit fills lstMailAddresses; the response echoes the route id rather than
                // reading the code back from the DTO.
                _appService.Edit(value, out lstMailAddresses);
                var data = new MasterRequestPostResponseDto();
                data.MasterRequestCode=id;
                data.lstMailAddresses=lstMailAddresses;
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
            // Create audit stamp with no FillOptions argument, unlike Put, and applied before the
            // try block.
            value.SetAuditProperties(CreateModifyDto.CreateFactory(ActionBy, ActionDate));
            try
            {
                _appService.LogData = HeaderData.CreateLogData(IPAddress, ActionBy, MenuCode, WinUserName, IsAuditingDataEnabled);
                List<EmployeeDto> lstMailAddresses = null;
                _appService.Add(value, out lstMailAddresses);
                var data = new MasterRequestPostResponseDto();
                // Read after Add, so a code that Add writes onto the DTO is returned; if it is
                // still null, the response carries 0.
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
                // Remove is the only awaited service call; ActionBy is passed explicitly in
                // addition to being part of LogData.
                await _appService.Remove(id, ActionBy);
                // The payload is the HttpStatusCode.OK enum value itself, not the deleted record.
                return base.GetOk(HttpStatusCode.OK);
            }
            catch (Exception ex)
            {
                return await base.GetProblem(ex);
            }
        }
    }
}
