/*
 * Describes a kind of workflow request: names, delegation, use, mobile and print flags, mail
 * sender settings and notification switch, mandatory-comment rules for approving and refusing
 * signatures, optional SubmitBeforRequestDate and SubmitAfterRequestDate bounds, and controller,
 * action and area strings for a sign-count notification. It also holds the tracks defined for it.
 */
using System.Collections.Generic;

namespace DAL.Workflow.Entities
{
    public partial class WfRequestType
    {
        public WfRequestType()
        {
            // The tracks set starts empty; WfTrack carries RequestTypeId and RequestType, the
            // other side of this link.
            WfTracks = new HashSet<WfTrack>();
        }

        public int RequestTypeId { get; set; }
        public string RequestTypeName { get; set; }
        public string RequestTypeNameEn { get; set; }
        public bool? CanDelegation { get; set; }
        public bool? IsUsed { get; set; }
        public bool? WorkedByAssignmentContract { get; set; }
        /// <summary>
        /// The sender fields are plain strings and a nullable port stored on each request type, so
        /// each type can carry its own mail settings.
        /// </summary>
        public string SenderFrom { get; set; }
        public string SenderHostName { get; set; }
        public string SenderName { get; set; }
        public string SenderPassword { get; set; }
        public string SenderUserName { get; set; }
        public int? SenderPort { get; set; }
        public byte DisplayUserName { get; set; }
        public bool SendEmailNotification { get; set; }
        public bool IsMobile { get; set; }
        public bool SignatureApprovedCommentMandatory { get; set; }
        public bool SignatureRefusedComentMandatory { get; set; }
        public int? SubmitBeforRequestDate { get; set; }
        public int? SubmitAfterRequestDate { get; set; }
        public bool? RequsetPrint { get; set; }
        public string NotifSignCountController { get; set; }
        public string NotifSignCountAction { get; set; }
        public string NotifSignCountArea { get; set; }

        public virtual ICollection<WfTrack> WfTracks { get; set; }
    }
}
