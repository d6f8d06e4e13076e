using System.Collections.Generic;
using System.Linq;
using DALTATO.Dapper;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;

namespace SharedKernel.Global.Filters
{
    /// <summary>
    /// Lets the action run only for an acting user (the ActionBy header) who exists in the branch
    /// database's SecurityUser table; any other request is answered 401.
    /// </summary>
    public class DALTATOAuthorizationActionAttribute : ActionFilterAttribute
    {
        public override void OnActionExecuting(ActionExecutingContext context)
        {
            string header = context.HttpContext.Request.Headers["ActionBy"].ToString();
            if (!int.TryParse(header, out int actionBy))
            {
                context.Result = new UnauthorizedObjectResult("The ActionBy header does not name a user.");
                return;
            }
            bool exists = DapperDataLayer.Query<int>(ConnectionStringData.BranchConnectionString,
                "SELECT SecurityUserCode FROM SecurityUser WHERE SecurityUserCode=@ActionBy",
                new Dictionary<string, object> { { "ActionBy", actionBy } }).Any();
            if (!exists)
            {
                context.Result = new UnauthorizedObjectResult($"User {actionBy} is not a security user of this branch.");
            }
        }
    }
}
