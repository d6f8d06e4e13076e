/*
 * Mission place record: integer code with English and Arabic names.
 */
namespace DAL.Workflow.Entities
{
    public partial class MissionPlace
    {
        public int MissionPlaceCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
