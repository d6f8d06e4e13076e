namespace DAL.Workflow
{
    /// <summary>
    /// Approval codes: 0 pending, 1 approved, 2 refused, 3 inverse.
    /// </summary>
    public enum RequestApprovalStatus
    {
        Approved = 1,
        Pending = 0,
        Reject = 2,
        Accepted = 1,
        Rejected = 2
    }
}
