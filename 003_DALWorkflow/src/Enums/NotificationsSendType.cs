/*
 * One send type code, Normal, with the value 1.
 */
namespace DAL.Workflow
{
    public enum NotificationsSendType
    {
        Normal = 1
    }
}
