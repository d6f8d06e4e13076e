/*
 * Compensation day template keys 1 to 3, one each for requester, manager and HR user.
 */
namespace DAL.Workflow
{
    public enum EmailTemplateKeys
    {
        Request_CompensationDay_EmployeeRequest = 1,
        Request_CompensationDay_Manager = 2,
        Request_CompensationDay_HRUser = 3
    }
}
