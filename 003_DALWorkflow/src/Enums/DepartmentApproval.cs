namespace DAL.Workflow
{
    /// <summary>
    /// Approval codes: 0 pending, 1 approved, 2 refused, 3 inverse.
    /// </summary>
    public enum DepartmentApproval
    {
        Initialized = 0,
        Approved = 1,
        Enabled = 1,
        NeedConfirmation = 3,
        Inprogress = 0,
        Rejected = 2
    }
}
