/*
 * Exposes finger-area queries and a check-point log edit over HTTP by handing each request to the
 * injected IFingerAreaAppService. Each action calls the service synchronously and wraps its return
 * value with the inherited GetOk. On any exception, the action instead returns what the inherited
 * GetProblem produces, and that is the only awaited step.
 */
using BLL.Workflow._IAppServices;
using DAL.Workflow;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Models.Workflow;
using DALTATO.Integration;
using System;
using System.Threading.Tasks;

namespace API.Workflow.Controllers
{
    public class FingerAreaController : WorkflowBaseController
    {
        /// <summary>
        /// Set once by the constructor and used by every action. The controller keeps no other
        /// state.
        /// </summary>
        private readonly IFingerAreaAppService _appService;

        public FingerAreaController(IFingerAreaAppService appService, IConfiguration configuration, IIntegrationManagerForCore integrationManager)
            : base(configuration, integrationManager)
        {
            _appService = appService;
        }

        [HttpGet]
        [Route("GetEmployeeFingerAreaPoint")]
        public async Task<IActionResult> GetEmployeeFingerAreaPoint(int? employeeCode, string sectionCode)
        {
            try
            {
                // Both filters are nullable and passed through unchanged, so the service decides
                // how to handle a missing employeeCode or sectionCode.
                var result = _appService.GetEmployeeFingerAreaPoint(employeeCode, sectionCode);
                return GetOk(result);
            }
            catch (Exception ex)
            {
                return await GetProblem(ex);
            }
        }
        [HttpGet]
        [Route("GetEmployeeFingerPrintOutSideArea")]
        public async Task<IActionResult> GetEmployeeFingerPrintOutSideArea(int? employeeCode, DateTime? srchDate)
        {
            try
            {
                var result = _appService.GetEmployeeFingerPrintOutSideArea(employeeCode, srchDate);
                return GetOk(result);
            }
            catch (Exception ex)
            {
                return await GetProblem(ex);
            }
        }
        [HttpPut("{id}")]
        public async Task<IActionResult> Put([FromBody] FingerAreaCheckPointLogDto value, int EmployeeCode)
        {
            try
            {
                // EmployeeCode is bound separately from the body DTO and passed to the service
                // alongside it.
                var result = _appService.EditFingerAreaCheckPointLog(value, EmployeeCode);
                return GetOk(result);
            }
            catch (Exception ex)
            {
                return await GetProblem(ex);
            }
        }


    }
}
