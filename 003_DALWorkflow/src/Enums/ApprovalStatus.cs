namespace DAL.Workflow
{
    /// <summary>
    /// Approval codes: 0 pending, 1 approved, 2 refused, 3 inverse.
    /// </summary>
    public enum ApprovalStatus
    {
        Accepted = 1,
        Rejected = 2,
        NotApproved = 0,
        Approved = 1
    }
}
