/*
 * Action codes: 1 for approve, 2 for reject, 3 for return for amendment.
 */
namespace DAL.Workflow
{
    public enum eActions
    {
        Approve = 1,
        Reject = 2,
        ReturnForAmendment = 3
    }
}
