using System;
using System.Linq;
using DAL.Workflow.ApplicationContext;
using DALTATO.ExtensionMethods;

namespace DAL.Workflow.Repositories.AdministrativeRequests
{
    /// <summary>
    /// What the signature repositories of the administrative requests read while they move a
    /// request along its track.
    /// </summary>
    internal static class SignatureChainExtensions
    {
        /// <summary>
        /// A yes/no setting of ConfigParameter, or the default when it is not set.
        /// </summary>
        public static bool ConfigFlag(this WorkflowContext context, string key, bool defaultValue)
        {
            var value = context.GetSqlQueryScalar(string.Format(ConfigParametersKeys.QueryGetConfigParameterValueByKey, key))?.ToString();
            return string.IsNullOrEmpty(value) ? defaultValue : Convert.ToBoolean(value);
        }

        /// <summary>
        /// The user of the employee to whom the signer delegated this request type on that date,
        /// else the signer.
        /// </summary>
        public static int GetDelegatorUserCode(this WorkflowContext context, RequestType requestType, DateTime requestDate, int userCode)
        {
            var employeeId = context.SecurityUsers.Where(p => p.SecurityUserCode == userCode).Select(p => p.EmployeeCode).FirstOrDefault();
            var delegation = context.EmpDelegations.Where(p => p.RowStatusCode != 0 && p.EmployeeId == employeeId
                && requestDate >= p.FromDate && requestDate <= p.ToDate
                && p.EmpDelegationDetails.Any(d => d.DelegationTypeId == (int)requestType)).FirstOrDefault();
            if (delegation == null)
                return userCode;
            var delegateUser = context.SecurityUsers.FirstOrDefault(p => p.EmployeeCode == delegation.DelegatorId);
            return delegateUser == null ? userCode : delegateUser.SecurityUserCode;
        }
    }
}
