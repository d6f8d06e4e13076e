/*
 * Scholarship request details for one WfMasterRequest: a required ScholarshipType, optional
 * academic school and program title types, an optional year, and an optional relative's type and
 * name.
 */
using DAL.Workflow.Entities.Academic;
using DAL.Workflow.Entities.BasicData;

namespace DAL.Workflow.Entities.AdministrativeRequests
{
    public partial class ScholarshipRequest
    {
        public int MasterRequestCode { get; set; }
        public int ScholarshipTypeCode { get; set; }
        public int? SchoolTitleTypeCode { get; set; }
        public int? ProgramTitleTypeCode { get; set; }
        public int? Year { get; set; }
        /// <summary>
        /// RelativeTypeCode has no navigation property here, unlike the three type codes above it.
        /// </summary>
        public int? RelativeTypeCode { get; set; }
        public string RelativeName { get; set; }

        public virtual WfMasterRequest MasterRequestCodeNavigation { get; set; }
        public virtual ScholarshipType ScholarshipTypeCodeNavigation { get; set; }
        public virtual Academic_SchoolTitleType SchoolTitleTypeCodeNavigation { get; set; }
        public virtual Academic_ProgramTitleType ProgramTitleTypeCodeNavigation { get; set; }
    }
}
