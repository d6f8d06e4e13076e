/*
 * Defines a scholarship type with names, a hiring months value and the contract links tied to it.
 */
using System.Collections.Generic;

namespace DAL.Workflow.Entities.BasicData
{
    public partial class ScholarshipType
    {
        /// <summary>
        /// The contract set starts empty, so links can be added straight away.
        /// </summary>
        public ScholarshipType()
        {
            ScholarshipTypeContractNavigation = new HashSet<ScholarshipTypeContract>();
        }

        public int ScholarshipTypeCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public int HiringFromMonths { get; set; }

        public virtual ICollection<ScholarshipTypeContract> ScholarshipTypeContractNavigation { get; set; }
    }
}
