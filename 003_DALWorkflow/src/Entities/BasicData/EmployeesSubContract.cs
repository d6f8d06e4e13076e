/*
 * Lookup of a sub-contract with two names and an optional group code, holding the assignment and
 * renew-contract requests that refer to it.
 */
using DAL.Workflow.Entities.RecruitRequests;
using System.Collections.Generic;

namespace DAL.Workflow.Entities.BasicData
{
    public partial class EmployeesSubContract
    {
        /// <summary>
        /// Both collections start empty, so related requests can be added to a new instance.
        /// </summary>
        public EmployeesSubContract()
        {
            AssignmentRequestNavigations = new HashSet<AssignmentRequest>();
            RenewContractRequestNavigations = new HashSet<RenewContractRequest>();
        }

        public int SubContractCode { get; set; }
        public string Name { get; set; }
        public string ArabicName { get; set; }
        public int? SubContractGroupCode { get; set; }

        public virtual ICollection<AssignmentRequest> AssignmentRequestNavigations { get; set; }
        public virtual ICollection<RenewContractRequest> RenewContractRequestNavigations { get; set; }
    }
}
