/*
 * Holds the detail of a new-job request, linked through MasterRequestCode to one WfMasterRequest.
 * It carries English and Arabic names, section, grade, general type, level and responsibilities
 * text, with navigations to the matching lookups and a set of attached conditions.
 */
using DAL.Workflow.Entities.BasicData;
using System.Collections.Generic;

namespace DAL.Workflow.Entities.RecruitRequests
{
    public partial class WF_NewJobRequest
    {
        public WF_NewJobRequest()
        {
            // The condition set starts empty so conditions can be added to a new request without a
            // null check; the single navigations start as null.
            NewJobRequestConditionNavigations = new HashSet<WF_NewJobRequestCondition>();
        }

        public int MasterRequestCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        /// <summary>
        /// SectionCode is a string, the same type as Section.SectionCode, while grade is an int and
        /// type and level are bytes; the nullable ones may be left unset.
        /// </summary>
        public string SectionCode { get; set; }
        public int? EmployeeGradeCode { get; set; }
        public byte? GeneralTypeCode { get; set; }
        public byte? LevelCode { get; set; }
        public string Responsibilitie { get; set; }

        public virtual WfMasterRequest MasterRequestsCodeNavigation { get; set; }
        public virtual EmployeeGrades EmployeeGradeCodeNavigation { get; set; }
        public virtual GeneralTypes GeneralTypeCodeNavigation { get; set; }
        public virtual Levels LevelCodeNavigation { get; set; }
        public virtual ICollection<WF_NewJobRequestCondition> NewJobRequestConditionNavigations { get; set; }
    }
}
