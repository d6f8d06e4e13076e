/*
 * One template type code, Signature, with the value 1.
 */
namespace DAL.Workflow
{
    public enum MobileNotificationTemplateTypes
    {
        Signature = 1
    }
}
