/*
 * One sub-request code, Direct, with the value 1.
 */
namespace DAL.Workflow
{
    public enum SubRequestType
    {
        Direct = 1
    }
}
