/*
 * Defines an approval track: names, an optional request type, ordering and over-budget flags,
 * auto-approval of the signature sequence, and after-track email settings with template codes. Its
 * steps are WfTrackDetail rows and its levels are WfTrackLevel rows.
 */
using System.Collections.Generic;

namespace DAL.Workflow.Entities
{
    public partial class WfTrack
    {
        public WfTrack()
        {
            // Both sets start empty so steps and levels can be added to a new track without a null
            // check.
            WfTrackDetails = new HashSet<WfTrackDetail>();
            WfTrackLevels = new HashSet<WfTrackLevel>();
        }

        public int TrackId { get; set; }
        public string TrackName { get; set; }
        public string TrackNameEn { get; set; }
        public int? RequestTypeId { get; set; }
        public bool IsOrdered { get; set; }
        public bool IsOverloadBudget { get; set; }
        public bool AutoApproveSigSequence { get; set; }
        /// <summary>
        /// These two are single strings, not lists, so whatever they name is encoded in the text.
        /// </summary>
        public string SendEmailAfterTrack { get; set; }
        public string SendEmailAfterTrackToUserTypes { get; set; }
        public bool SkippSendEmailAfterTrack { get; set; }
        public int? EmailAfterTrackTemplateCode { get; set; }
        public int? EmailUserTypeAfterTrackTemplateCode { get; set; }

        public virtual WfRequestType RequestType { get; set; }
        public virtual ICollection<WfTrackDetail> WfTrackDetails { get; set; }
        public virtual ICollection<WfTrackLevel> WfTrackLevels { get; set; }
    }
}
