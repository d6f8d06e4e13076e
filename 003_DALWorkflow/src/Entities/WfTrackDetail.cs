/*
 * Defines one step of a track: its StepNumber, the user type that signs, an optional specific
 * user, and flags for skipping and for recommending only.
 */
namespace DAL.Workflow.Entities
{
    public partial class WfTrackDetail
    {
        public int TrackDetailId { get; set; }
        public int? TrackId { get; set; }
        public int StepNumber { get; set; }
        public int UserTypeId { get; set; }
        public int? UserId { get; set; }
        public bool Skippable { get; set; }
        public bool IsRecommandOnly { get; set; }

        public virtual WfTrack Track { get; set; }
        public virtual SecurityUser User { get; set; }
        public virtual UserType UserType { get; set; }
    }
}
