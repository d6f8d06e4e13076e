namespace SharedKernel.Global.Common.Constants.Enums.AdministrativeRequests
{
    /// <summary>
    /// The mail template status sent when the request reaches a signing stage.
    /// </summary>
    public enum AcademicSupportRequestActionToViewMessage : byte
    {
        EmailArreviateStage = 1
    }
}
