namespace DAL.Workflow
{
    /// <summary>
    /// Approval codes: 0 pending, 1 approved, 2 refused, 3 inverse.
    /// </summary>
    public enum ApproveStatus
    {
        Approve = 1,
        Reject = 2,
        Waiting = 0,
        Approved = Approve,
        NotComplete = Waiting
    }
}
