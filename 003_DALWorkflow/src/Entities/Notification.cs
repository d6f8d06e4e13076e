/*
 * A notification with type, EntityCode, subject, body, URL, creator and creation date, plus
 * NotificationUser rows that each carry a user code and a read flag.
 */
using System;
using System.Collections.Generic;

namespace DAL.Workflow.Entities
{
    public partial class Notification
    {
        /// <summary>
        /// Starts the user set empty, so users can be added to a new notification right away.
        /// </summary>
        public Notification()
        {
            NotificationUsers = new HashSet<NotificationUser>();
        }

        public int NotificationCode { get; set; }
        public int NotificationTypeCode { get; set; }
        public int EntityCode { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public string NotificationUrl { get; set; }
        public int CreatedBy { get; set; }
        public DateTime CreationDate { get; set; }

        public virtual ICollection<NotificationUser> NotificationUsers { get; set; }
    }
}
