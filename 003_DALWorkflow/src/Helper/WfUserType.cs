namespace DAL.Workflow.Helper
{
    /// <summary>
    /// Track-detail user types that are not approvers: codes that no signer type uses
    /// (PersonalUserType ends at 40, UserTypes at 46).
    /// </summary>
    public enum WfUserType
    {
        T_ExceptionalSet = 49
    }
}
