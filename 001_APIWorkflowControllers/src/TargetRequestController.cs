/*
 * Serves target requests by forwarding each HTTP action to ITargetRequestAppService and returning
 * its result via GetOk, with caught exceptions converted by the awaited GetProblem. Write actions
 * first stamp audit data on the WfMasterRequestDto, then set LogData and SendMailData on the
 * service before calling Add, Edit or UpdateTargetRequest; Delete sets only LogData. Add and Edit
 * here take no out list, so create and edit responses carry only the request code. Two extra read
 * endpoints expose achievement statuses and an employee's measure category codes.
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
using System.Net;
using System.Threading.Tasks;

namespace API.Workflow.Controllers
{
    public class TargetRequestController : WorkflowBaseController
    {
        /// <summary>
        /// Service whose LogData and SendMailData are overwritten by each write action just before
        /// its call.
        /// </summary>
        private readonly ITargetRequestAppService _appService;
        public TargetRequestController(ITargetRequestAppService appService,
            IConfiguration configuration, IIntegrationManagerForCore integrationManager)
            : base(configuration, integrationManager)
        {
            _appService = appService;
        }

        [HttpGet]
        public IActionResult GetTargetRequest()
        {
            // Fixed value 1, returned without calling the service.
            return base.GetOk(1);
        }

        [HttpPost]
        [Route("SearchTargetRequest")]
        [DALTATOAuthorizationAction()]
        public async Task<IActionResult> SearchTargetRequest([FromBody] RequestSearchDto search)
        {
            try
            {
                // Search criteria arrive in the JSON body; GetAll runs synchronously.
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
        /// No DALTATOAuthorizationAction attribute on this id lookup, unlike GetDetails and
        /// GetWithOutSigById.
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
            // Modify-only audit stamp, done before the try block, so its exceptions are not routed
            // through GetProblem.
            value.SetEditAuditProperties(CreateModifyDto.CreateFactory(ActionBy, ActionDate, CreateModifyDto.FillOptions.Modify));
            try
            {
                _appService.LogData = HeaderData.CreateLogData(IPAddress, ActionBy, MenuCode, WinUserName, IsAuditingDataEnabled);
                _appService.SendMailData = HeaderData.SendMailData(IsSendMail, IsGeneralPassword);

                // The route id replaces any body code, e.g. PUT .../12 always edits request 12 and
                // reports 12 back.
                value.MasterRequestCode = id;
                // Edit has no out parameter here, so the response lists no mail recipients.
                _appService.Edit(value);
                var data = new MasterRequestPostResponseDto();
                data.MasterRequestCode = id;
                return base.GetOk(data);

            }
            catch (Exception ex)
            {
                return await base.GetProblem(ex);
            }
        }

        [DALTATOAuthorizationAction()]
        [HttpPost]
        [Route("UpdateTargetRequest")]
        public async Task<IActionResult> UpdateTargetRequest([FromBody] WfMasterRequestDto value)
        {
            // Same audit stamp as Put, but this POST route takes the request code from the body,
            // not the URL.
            value.SetEditAuditProperties(CreateModifyDto.CreateFactory(ActionBy, ActionDate, CreateModifyDto.FillOptions.Modify));
            try
            {
                _appService.LogData = HeaderData.CreateLogData(IPAddress, ActionBy, MenuCode, WinUserName, IsAuditingDataEnabled);
                _appService.SendMailData = HeaderData.SendMailData(IsSendMail, IsGeneralPassword);

                // A separate service operation from Edit, called with the LogData and SendMailData
                // set just above.
                _appService.UpdateTargetRequest(value);
                var data = new MasterRequestPostResponseDto();
                // The code comes from the DTO after the call; a null code yields 0 in the
                // response.
                data.MasterRequestCode = value.MasterRequestCode ?? 0;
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
            // Create audit stamp with no FillOptions argument, applied before the try block.
            value.SetAuditProperties(CreateModifyDto.CreateFactory(ActionBy, ActionDate));
            try
            {
                _appService.LogData = HeaderData.CreateLogData(IPAddress, ActionBy, MenuCode, WinUserName, IsAuditingDataEnabled);
                _appService.SendMailData = HeaderData.SendMailData(IsSendMail, IsGeneralPassword);
                // Add returns nothing here; its result is observed only through
                // value.MasterRequestCode, read on the following lines.
                _appService.Add(value);
                var data = new MasterRequestPostResponseDto();
                data.MasterRequestCode = value.MasterRequestCode ?? 0;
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
                // Removal is awaited and attributed to ActionBy; no SendMailData is assigned for
                // deletes.
                await _appService.Remove(id, ActionBy);
                return base.GetOk(HttpStatusCode.OK);
            }
            catch (Exception ex)
            {
                return await base.GetProblem(ex);
            }
        }

        /// <summary>
        /// Lookup with no parameters and no authorization attribute; the service call is
        /// synchronous.
        /// </summary>
        [HttpGet]
        [Route("GetAchievementStatus")]
        public async Task<IActionResult> GetAchievementStatus()
        {
            try
            {
                var data = _appService.GetAchievementStatus();
                return base.GetOk(data);
            }
            catch (Exception ex)
            {
                return await base.GetProblem(ex);
            }
        }

        /// <summary>
        /// employeeCode is not part of the route template, so it is bound from outside the URL
        /// path, such as the query string.
        /// </summary>
        [HttpGet]
        [Route("GetMeasureCategoryCodesByEmployee")]
        public async Task<IActionResult> GetMeasureCategoryCodesByEmployee(int employeeCode)
        {
            try
            {
                // employeeCode is passed unchanged; when none is sent, model binding leaves the
                // int default of 0.
                var data = _appService.GetMeasureCategoryCodesByEmployee(employeeCode);
                return base.GetOk(data);
            }
            catch (Exception ex)
            {
                return await base.GetProblem(ex);
            }
        }
    }
}
