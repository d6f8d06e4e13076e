/*
 * Payload and reply shapes for the push service. Newtonsoft writes these property names exactly as
 * spelled, so the lowercase names become the JSON field names.
 */
namespace DALTATO.Firebase.Models
{
    public class NotificationDataModel
    {
        public string[] registration_ids { get; set; }
        public string to { get; set; }
        public NotificationModel notification { get; set; }
        public OtherNotificationDataModel data { get; set; }
    }

    public class OtherNotificationDataModel
    {
        public int status { get; set; }
        public string fcmTitle { get; set; }
        public string fcmBody { get; set; }
        public string fcmMoreDataJson { get; set; }
    }

    public class MessageResponse
    {
        public string message_id { get; set; }
    }

}
