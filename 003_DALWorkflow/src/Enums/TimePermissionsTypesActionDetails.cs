/*
 * One action detail code, POPUP, with the value 1.
 */
namespace DAL.Workflow
{
    public enum TimePermissionsTypesActionDetails
    {
        POPUP = 1
    }
}
