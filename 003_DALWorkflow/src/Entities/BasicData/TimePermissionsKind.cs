/*
 * Lookup keyed by the ComeLateOrOutEarly byte, with Name and Arabic_Name.
 */
namespace DAL.Workflow.Entities.BasicData
{
    public partial class TimePermissionsKind
    {
        public byte ComeLateOrOutEarly { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
