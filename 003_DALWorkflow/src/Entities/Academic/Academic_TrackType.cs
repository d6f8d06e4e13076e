/*
 * Lookup row for a track type: a code plus Name and Arabic_Name, with no Audit object.
 */
namespace DAL.Workflow.Entities.Academic
{
    public partial class Academic_TrackType
    {
        public int TrackTypeCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
