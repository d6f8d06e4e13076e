/*
 * Numbers the screen WF_WillCreateRequestInPast as 1, its only member.
 */
namespace DAL.Workflow
{
    public enum AppScreens
    {
        WF_WillCreateRequestInPast = 1
    }
}
