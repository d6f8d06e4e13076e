/*
 * Permission kind codes: 0 for normal, 1 for cancelling a request.
 */
namespace DAL.Workflow
{
    public enum PermissionMainTypes
    {
        Normal = 0,
        CancelTheRequest = 1
    }
}
