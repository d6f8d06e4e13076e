namespace DAL.Workflow.Enums
{
    /// <summary>
    /// Decisions stored in a signature's Approved column (0 is pending).
    /// </summary>
    public enum Signature
    {
        Approvement = 1,
        Refuse = 2
    }
}
