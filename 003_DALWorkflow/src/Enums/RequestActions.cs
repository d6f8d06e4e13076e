/*
 * Action codes 1 to 6; Approve is 5 here, not 1 as in the approval code enums.
 */
namespace DAL.Workflow
{
    public enum RequestActions
    {
        Refuse = 1,
        Inverse = 2,
        Saved = 3,
        Converted = 4,
        Approve = 5,
        RequestAmmendAndApprove = 6
    }
}
