/*
 * Links a notification to one UserCode, with an IsReaded flag that defaults to false and a
 * reference to the Notification.
 */
namespace DAL.Workflow.Entities
{
    public partial class NotificationUser
    {
        public int NotificationUserCode { get; set; }
        public int NotificationCode { get; set; }
        public int UserCode { get; set; }
        public bool IsReaded { get; set; }

        public virtual Notification NotificationCodeNavigation { get; set; }
    }
}
