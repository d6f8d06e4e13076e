using System.Collections.Generic;

namespace DALTATO.Firebase.Models
{
    /// <summary>
    /// The service's reply to one post: counts of the devices reached and one result per
    /// registration id, in the order sent.
    /// </summary>
    public class NotificationResponseModel
    {
        public long multicast_id { get; set; }
        public int success { get; set; }
        public int failure { get; set; }
        public int canonical_ids { get; set; }
        public List<MessageResponse> results { get; set; }
    }
}
