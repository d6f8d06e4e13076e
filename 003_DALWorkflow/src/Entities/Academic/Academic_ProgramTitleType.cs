/*
 * Partial entity with an integer ProgramTitleTypeCode plus Name and Arabic_Name strings.
 */
namespace DAL.Workflow.Entities.Academic
{
    public partial class Academic_ProgramTitleType
    {
        public int ProgramTitleTypeCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
