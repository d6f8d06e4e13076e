using DALTATO.ApiCoreBase;
using DALTATO.Integration;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;

namespace API.Workflow.Controllers
{
    /// <summary>
    /// Base of the workflow controllers, on the shared API base controller.
    /// </summary>
    [ApiController]
    [Route("api/[controller]")]
    public abstract class WorkflowBaseController : DALTATOControllerBaseController
    {
        protected WorkflowBaseController(IConfiguration configuration, IIntegrationManagerForCore integrationManager)
            : base(configuration, integrationManager)
        {
        }
    }
}
