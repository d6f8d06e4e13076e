/*
 * Partial entity with an integer SchoolTitleTypeCode plus Name and Arabic_Name strings.
 */
namespace DAL.Workflow.Entities.Academic
{
    public partial class Academic_SchoolTitleType
    {
        public int SchoolTitleTypeCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
