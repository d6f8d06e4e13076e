/*
 * Submit kind codes: 1 for Save and 2 for SubmitAction.
 */
namespace DAL.Workflow
{
    public enum RequestSubmitType
    {
        Save = 1,
        SubmitAction = 2
    }
}
