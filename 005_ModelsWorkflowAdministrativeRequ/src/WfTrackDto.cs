/*
 * Holds a track's id and two name forms, tied to a request type by RequestTypeId.
 */
namespace Models.Workflow
{
    public class WfTrackDto
    {
        public int TrackId { get; set; }
        public string TrackName { get; set; }
        public string TrackNameEn { get; set; }
        public int RequestTypeId { get; set; }
    }
}
