/*
 * Lookup of a general type keyed by a byte, with two names and its assignment requests.
 */
using DAL.Workflow.Entities.RecruitRequests;
using System.Collections.Generic;

namespace DAL.Workflow.Entities.BasicData
{
    public partial class GeneralTypes
    {
        /// <summary>
        /// The requests collection starts empty rather than null.
        /// </summary>
        public GeneralTypes()
        {
            AssignmentRequestNavigations = new HashSet<AssignmentRequest>();
        }

        public byte GeneralTypeCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }

        public virtual ICollection<AssignmentRequest> AssignmentRequestNavigations { get; set; }
    }
}
