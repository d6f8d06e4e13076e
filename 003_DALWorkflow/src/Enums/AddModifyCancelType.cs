namespace DAL.Workflow.Enums
{
    /// <summary>
    /// MainType of a master request: 0 is the request itself, higher values are its children.
    /// </summary>
    public enum AddModifyCancelType
    {
        AddRequest = 0
    }
}
