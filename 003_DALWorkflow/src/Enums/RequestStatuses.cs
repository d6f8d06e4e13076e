namespace DAL.Workflow
{
    /// <summary>
    /// Approval codes: 0 pending, 1 approved, 2 refused, 3 inverse.
    /// </summary>
    public enum RequestStatuses
    {
        Pending = 0,
        Refused = 2,
        Approved = 1
    }
}
