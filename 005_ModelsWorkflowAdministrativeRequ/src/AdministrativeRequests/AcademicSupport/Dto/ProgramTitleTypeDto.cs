/*
 * A lookup entry for a program title, with English and Arabic names.
 */
namespace Models.Workflow.AdministrativeRequests.AcademicSupport.Dto
{
    public class ProgramTitleTypeDto
    {
        public int ProgramTitleTypeCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
