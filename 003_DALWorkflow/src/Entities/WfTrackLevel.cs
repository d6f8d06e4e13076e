/*
 * Allows one optional level code on an optional track through TrackId.
 */
namespace DAL.Workflow.Entities
{
    public partial class WfTrackLevel
    {
        public int TrackLevelId { get; set; }
        public int? TrackId { get; set; }
        public byte? LevelCode { get; set; }

        public virtual WfTrack WF_Track { get; set; }
    }
}
