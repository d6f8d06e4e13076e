/*
 * An experience entry for a new hire request: position and place names, optional from and to
 * dates, the leave reason, and the WF_NewHireRequest reference. NewHireRequestCode is nullable, so
 * an entry can exist without a request.
 */
using System;

namespace DAL.Workflow.Entities.RecruitRequests
{
    public partial class WF_EmployeesExperiences
    {
        public int EmployeesExperienceCode { get; set; }
        public int? NewHireRequestCode { get; set; }
        public string Position { get; set; }
        public string PlaceName { get; set; }
        public DateTime? DateFrom { get; set; }
        public DateTime? DateTo { get; set; }
        public string ReasonLeave { get; set; }

        public virtual WF_NewHireRequest NewHireRequestCodeNavigation { get; set; }
    }
}
