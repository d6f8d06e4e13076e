namespace DAL.Workflow.Helper
{
    /// <summary>
    /// Track-detail user types that are not approvers.
    /// </summary>
    public enum WfUserType
    {
        T_ExceptionalSet = 1
    }
}
