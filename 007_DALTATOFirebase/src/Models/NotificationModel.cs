/*
 * Holds a notification's title and body, named in lower case.
 */
namespace DALTATO.Firebase.Models
{
    public class NotificationModel
    {
        public string title { get; set; }
        public string body { get; set; }
    }
}
