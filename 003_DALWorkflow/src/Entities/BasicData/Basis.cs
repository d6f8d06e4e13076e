/*
 * Lookup of a band with two names, holding the assignment requests that refer to it.
 */
using DAL.Workflow.Entities.RecruitRequests;
using System.Collections.Generic;

namespace DAL.Workflow.Entities.BasicData
{
    public partial class Basis
    {
        /// <summary>
        /// Starts with an empty set, so requests can be added.
        /// </summary>
        public Basis()
        {
            AssignmentRequestNavigations = new HashSet<AssignmentRequest>();
        }

        public int BandCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }

        public virtual ICollection<AssignmentRequest> AssignmentRequestNavigations { get; set; }
    }
}
