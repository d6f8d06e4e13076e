/*
 * Describes an organizational section keyed by a string SectionCode, with its department, optional
 * manager and location codes, and the assignment requests that point at it.
 */
using System.Collections.Generic;
using DAL.Workflow.Entities.RecruitRequests;

namespace DAL.Workflow.Entities
{
    public partial class Section
    {
        public Section()
        {
            // The set starts empty so assignment requests can be added without a null check;
            // DepartmentCodeNavigation is not set and starts null.
            AssignmentRequestNavigations = new HashSet<AssignmentRequest>();
        }

        public string SectionCode { get; set; }
        public string Name { get; set; }
        public string ArabicName { get; set; }
        public string DepartmentCode { get; set; }
        public int? ManagerCode { get; set; }
        public byte? LocationCode { get; set; }

        public virtual Department DepartmentCodeNavigation { get; set; }
        public virtual ICollection<AssignmentRequest> AssignmentRequestNavigations { get; set; }
    }
}
