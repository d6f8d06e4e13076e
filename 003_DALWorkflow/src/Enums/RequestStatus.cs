/*
 * Several names alias one number: six share 0, three share 1 and three share 2, so ToString on
 * such a value may return any of them. No member has the value 8.
 */
namespace DAL.Workflow
{
    /// <summary>
    /// Approval codes: 0 pending, 1 approved, 2 refused, 3 inverse.
    /// </summary>
    public enum RequestStatus
    {
        Approved = 1,
        rejected = 2,
        ActionDone = 4,
        open = 0,
        AllreadyExist = 5,
        Standard = 6,
        Pending = 0,
        Partial = 7,
        Refuse = 2,
        Accept = 1,
        Inverse = 3,
        Refused = 2,
        Completed = 1,
        RefusedFromSignatory = 9,
        Started = 0,
        New = 0,
        InProgress = 0,
        NeedConfirm = 0
    }
}
