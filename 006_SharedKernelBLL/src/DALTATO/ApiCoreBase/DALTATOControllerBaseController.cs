/*
 * Header returns one request header or null, and each acting-user property reparses it on every
 * access, falling back to 0 for the ints, DateTime.Now for the date, the connection's remote
 * address for IPAddress and false for the flags. GetProblem maps the exception type to a status
 * and returns an already completed task.
 */
using System;
using System.Threading.Tasks;
using DALTATO.Exceptions;
using DALTATO.Integration;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;

namespace DALTATO.ApiCoreBase
{
    /// <summary>
    /// Base of the API controllers: routes under api/[controller], reads the acting user's values
    /// from the request headers, and turns results and exceptions into responses.
    /// </summary>
    [ApiController]
    [Route("api/[controller]")]
    public abstract class DALTATOControllerBaseController : ControllerBase
    {
        protected readonly IConfiguration _configuration;
        protected readonly IIntegrationManagerForCore _integrationManager;

        protected DALTATOControllerBaseController(IConfiguration configuration, IIntegrationManagerForCore integrationManager)
        {
            _configuration = configuration;
            _integrationManager = integrationManager;
        }

        protected string Header(string name)
        {
            // Outside a request Request is null, so null == true is false and null is returned;
            // several values under one name come back comma-joined by ToString.
            return Request?.Headers.TryGetValue(name, out var value) == true ? value.ToString() : null;
        }

        protected int ActionBy { get { return int.TryParse(Header("ActionBy"), out int value) ? value : 0; } }
        /// <summary>
        /// A missing or unparsable date falls back to the server clock at each read, so two reads
        /// in one request can differ.
        /// </summary>
        protected DateTime ActionDate { get { return DateTime.TryParse(Header("ActionDate"), out DateTime value) ? value : DateTime.Now; } }
        protected string IPAddress { get { return Header("IPAddress") ?? HttpContext?.Connection.RemoteIpAddress?.ToString(); } }
        protected int MenuCode { get { return int.TryParse(Header("MenuCode"), out int value) ? value : 0; } }
        protected string WinUserName { get { return Header("WinUserName"); } }
        /// <summary>
        /// True only when the header parses as true, in any letter case; "yes", "1" or no header
        /// gives false.
        /// </summary>
        protected bool IsAuditingDataEnabled { get { return bool.TryParse(Header("IsAuditingDataEnabled"), out bool value) && value; } }
        protected bool IsSendMail { get { return bool.TryParse(Header("IsSendMail"), out bool value) && value; } }
        protected bool IsGeneralPassword { get { return bool.TryParse(Header("IsGeneralPassword"), out bool value) && value; } }

        protected IActionResult GetOk(object result)
        {
            return Ok(result);
        }

        /// <summary>
        /// The problem response for an exception: a missing record answers 404, a conflict 409, a
        /// CustomException 400 with its message, and anything else 500.
        /// </summary>
        protected Task<IActionResult> GetProblem(Exception ex)
        {
            // All four exception types shown derive directly from Exception, so the order of these
            // tests does not change the result; DependencyException falls to 500.
            int status = ex is NotExistException ? StatusCodes.Status404NotFound
                : ex is ConflictException ? StatusCodes.Status409Conflict
                : ex is CustomException ? StatusCodes.Status400BadRequest
                : StatusCodes.Status500InternalServerError;
            IActionResult result = Problem(detail: ex.Message, statusCode: status, title: ex.GetType().Name);
            return Task.FromResult(result);
        }
    }
}
