/*
 * Gathers everything for one notification in a single object. It holds the request type, the
 * template code and status, the adding, next and current users, an optional employee and request
 * date, recipient lists, and the template and data objects.
 */
using System;
using System.Collections.Generic;

namespace Models.Workflow
{
    /// <summary>
    /// What the services collect to build and send a request's push notification.
    /// </summary>
    public class FirebaseNotificationCommenDto
    {
        public int RequestType { get; set; }
        public int NotificationTemplateCode { get; set; }
        public byte TemplateStatus { get; set; }
        public int AddBy { get; set; }
        public int NextUserId { get; set; }
        public int CurrentUserCode { get; set; }
        public int? EmployeeCode { get; set; }
        public DateTime? RequestDate { get; set; }
        public EmployeeDto CurrentEmployeeDto { get; set; }
        public List<EmployeeDto> MailingList { get; set; }
        /// <summary>
        /// UserIdz and userIdFinal are both lists of user ids, and nothing here ties one to the
        /// other. Like MailingList, they stay null until set.
        /// </summary>
        public List<int> UserIdz { get; set; }
        public List<int> userIdFinal { get; set; }
        public MobileNotificationTemplateDto MobileNotificationTemplate { get; set; }
        public FirebaseRequestDataDto FirebaseRequestDataDto { get; set; }
    }
}
