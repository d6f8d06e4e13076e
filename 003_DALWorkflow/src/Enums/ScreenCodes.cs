/*
 * One screen code, OverTimeRequestBackOffice, equal to 1.
 */
namespace DAL.Workflow
{
    public enum ScreenCodes
    {
        OverTimeRequestBackOffice = 1
    }
}
