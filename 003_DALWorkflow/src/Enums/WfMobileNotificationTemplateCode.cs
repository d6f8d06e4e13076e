namespace DAL.Workflow.Enums
{
    /// <summary>
    /// Promotion push templates, numbered as the promotion codes of NotificationTemplateCodes.
    /// </summary>
    public enum WfMobileNotificationTemplateCode
    {
        PromotionRequestCreationAndApproval = 33,
        PromotionRequestCancelation = 36
    }
}
