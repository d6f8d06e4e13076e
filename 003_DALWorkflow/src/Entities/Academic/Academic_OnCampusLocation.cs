/*
 * Partial entity with an integer OnCampusLocationCode and a string RoomNO.
 */
namespace DAL.Workflow.Entities.Academic
{
    public partial class Academic_OnCampusLocation
    {
        public int OnCampusLocationCode { get; set; }
        public string RoomNO { get; set; }
    }
}
