namespace BLL.Workflow.Helper
{
    /// <summary>
    /// The storage plan; its name, in lower case, is the blob container.
    /// </summary>
    public enum AzureServicePlanEnum
    {
        Plan1 = 1,
        WorkFlow = 2
    }
}
