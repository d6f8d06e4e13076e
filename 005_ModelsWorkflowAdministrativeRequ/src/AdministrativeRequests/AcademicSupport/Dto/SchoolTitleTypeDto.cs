/*
 * A lookup entry for a school title, with English and Arabic names.
 */
namespace Models.Workflow.AdministrativeRequests.AcademicSupport.Dto
{
    public class SchoolTitleTypeDto
    {
        public int SchoolTitleTypeCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
