/*
 * Like WfEmployeeTrack, assigns an optional track per employee and request type, but also carries
 * an OtherCode.
 */
namespace DAL.Workflow.Entities
{
    public partial class WfOtherEmployeeTrack
    {
        public int OtherEmployeeTrackId { get; set; }
        public int EmployeeCode { get; set; }
        public int RequestTypeId { get; set; }
        public int OtherCode { get; set; }
        public int? TrackId { get; set; }

        public virtual WfTrack Track { get; set; }
    }
}
