/*
 * A scholarship request row tied to a master request. Its optional codes for school title, program
 * title, year and relative may each be null.
 */
using Models.Workflow.BasicData.Dto;

namespace Models.Workflow.AdministrativeRequests.AcademicSupport.Dto
{
    public class ScholarshipRequestDto
    {
        public int ScholarshipRequestCode { get; set; }
        public int MasterRequestCode { get; set; }
        public int ScholarshipTypeCode { get; set; }
        public int? SchoolTitleTypeCode { get; set; }
        public int? ProgramTitleTypeCode { get; set; }
        public int? Year { get; set; }
        public int? RelativeTypeCode { get; set; }
        public string RelativeName { get; set; }
        /// <summary>
        /// These navigations carry the looked-up entries for the matching type codes above.
        /// </summary>
        public ScholarshipTypeDto ScholarshipTypeCodeNavigation { get; set; }
        public SchoolTitleTypeDto SchoolTitleTypeCodeNavigation { get; set; }
        public ProgramTitleTypeDto ProgramTitleTypeCodeNavigation { get; set; }
    }
}
