/*
 * Lookup of a currency with two names and the assignment requests that use it.
 */
using DAL.Workflow.Entities.RecruitRequests;
using System.Collections.Generic;

namespace DAL.Workflow.Entities.BasicData
{
    public partial class Currency
    {
        /// <summary>
        /// Sets that collection to an empty set, so it is not null on creation.
        /// </summary>
        public Currency()
        {
            AssignmentRequestNavigations = new HashSet<AssignmentRequest>();
        }

        public int CurrencyCode { get; set; }
        public string Name { get; set; }
        public string ArabicName { get; set; }

        public virtual ICollection<AssignmentRequest> AssignmentRequestNavigations { get; set; }
    }
}
