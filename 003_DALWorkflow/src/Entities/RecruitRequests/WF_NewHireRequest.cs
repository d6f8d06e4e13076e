/*
 * A new hire request carrying track and approval state, close and cancel fields, and audit data.
 * It references the track, both approval statuses, and the creating and modifying users, and holds
 * six child sets: signatures, files, experiences, salary details, keepings and conditions.
 */
using System;
using System.Collections.Generic;

namespace DAL.Workflow.Entities.RecruitRequests
{
    public partial class WF_NewHireRequest
    {
        /// <summary>
        /// Starts all six child sets empty, so children can be added to a new request without null
        /// checks.
        /// </summary>
        public WF_NewHireRequest()
        {
            WfNewHireRequestSignatures = new HashSet<WF_NewHireRequestSignature>();
            WfNewHireRequestFiles = new HashSet<WF_NewHireRequestFile>();
            WfEmployeesExperiences = new HashSet<WF_EmployeesExperiences>();
            WfSalaryDetails = new HashSet<WF_SalaryDetail>();
            WfKeepings = new HashSet<WF_Keeping>();
            WfNewHireRequestConditions = new HashSet<WF_NewHireRequestCondition>();
        }

        public int NewHireRequestCode { get; set; }
        public int TrackCode { get; set; }
        public int MainType { get; set; }
        public byte DepartmentApproval { get; set; }
        /// <summary>
        /// Hrapproval stays null until it is set, while DepartmentApproval is a plain byte that
        /// starts at 0.
        /// </summary>
        public byte? Hrapproval { get; set; }
        public bool Closed { get; set; }
        public int? CancelRequestNumber { get; set; }
        public int CreatedBy { get; set; }
        public DateTime CreationDate { get; set; }
        /// <summary>
        /// ModifiedBy and ModificationDate are nullable. ModifiedByNavigation is a separate
        /// reference that nothing here keeps in step with ModifiedBy.
        /// </summary>
        public int? ModifiedBy { get; set; }
        public DateTime? ModificationDate { get; set; }

        public virtual WfTrack TrackCodeNavigation { get; set; }
        public virtual WfRequestStatus DepartmentApprovalNavigation { get; set; }
        public virtual WfRequestStatus HrapprovalNavigation { get; set; }
        public virtual SecurityUser CreatedByNavigation { get; set; }
        public virtual SecurityUser ModifiedByNavigation { get; set; }
        public virtual ICollection<WF_NewHireRequestSignature> WfNewHireRequestSignatures { get; set; }
        public virtual ICollection<WF_NewHireRequestFile> WfNewHireRequestFiles { get; set; }
        public virtual ICollection<WF_EmployeesExperiences> WfEmployeesExperiences { get; set; }
        public virtual ICollection<WF_SalaryDetail> WfSalaryDetails { get; set; }
        public virtual ICollection<WF_Keeping> WfKeepings { get; set; }
        public virtual ICollection<WF_NewHireRequestCondition> WfNewHireRequestConditions { get; set; }
    }
}
