/*
 * Assigns an employee an optional track, by TrackId, for one request type.
 */
namespace DAL.Workflow.Entities
{
    public partial class WfEmployeeTrack
    {
        public int EmployeeTrackId { get; set; }
        public int EmployeeCode { get; set; }
        public int RequestTypeId { get; set; }
        public int? TrackId { get; set; }

        public virtual WfTrack Track { get; set; }
    }
}
