using System.Collections.Generic;

namespace DALTATO.Firebase.Models
{
    /// <summary>
    /// One push to send: the devices' tokens and what the notification says.
    /// </summary>
    public class FirebaseNotificationModel
    {
        public List<string> UserFcmTokenLst { get; set; }
        public int Status { get; set; }
        public string Title { get; set; }
        public string Message { get; set; }
        public string MoreDataJson { get; set; }
    }
}
