/*
 * Lookup of a level keyed by a byte, with Name and Arabic_Name.
 */
namespace DAL.Workflow.Entities.BasicData
{
    public partial class Levels
    {
        public byte LevelCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
