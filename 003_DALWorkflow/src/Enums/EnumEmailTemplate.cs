namespace DAL.Workflow
{
    public enum EnumEmailTemplate
    {
        TemplatePromotionRequestRequested = 1,
        TemplatePromotionRequestRejected = 2,
        TemplatePromotionRequestApproved = 3
    }
}
