namespace SharedKernel.Global.Common.Constants.Enums.AdministrativeRequests
{
    /// <summary>
    /// The mail template status: the request reached a signing stage, or the employee edited it.
    /// </summary>
    public enum TargetApprovalRequestActionToViewMessage : byte
    {
        EmailArreviateStage = 1,
        EmloyeeEdit = 2
    }
}
