/*
 * Template codes 1 to 3 for requester, manager and HR manager.
 */
namespace DAL.Workflow
{
    public enum Templates
    {
        RequesterTemplate = 1,
        ManagerTemplate = 2,
        HrMangerTemplate = 3
    }
}
