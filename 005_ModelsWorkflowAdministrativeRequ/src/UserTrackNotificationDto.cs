namespace Models.Workflow
{
    /// <summary>
    /// A user's mail choice for a request type and track.
    /// </summary>
    public class UserTrackNotificationDto
    {
        public int UserId { get; set; }
        public bool RecieveEmailNotifications { get; set; }
    }
}
