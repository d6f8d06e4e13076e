/*
 * One tracker code, ApplicationManager, with the value 47.
 */
namespace DAL.Workflow
{
    public enum Trackers
    {
        ApplicationManager = 47
    }
}
