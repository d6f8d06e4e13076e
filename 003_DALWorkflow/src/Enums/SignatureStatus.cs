namespace DAL.Workflow
{
    /// <summary>
    /// Approval codes: 0 pending, 1 approved, 2 refused, 3 inverse.
    /// </summary>
    public enum SignatureStatus
    {
        NotSeenYet = 0,
        Approved = 1,
        Rejected = 2,
        Inverse = 3,
        Pending = 0
    }
}
