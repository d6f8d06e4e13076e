using System.Collections.Generic;

namespace DAL.Workflow.Entities.BasicData
{
    public partial class ScholarshipType
    {
        public ScholarshipType()
        {
            ScholarshipTypeContractNavigation = new HashSet<ScholarshipTypeContract>();
        }

        public int ScholarshipTypeCode { get; set; }
        public int HiringFromMonths { get; set; }

        public virtual ICollection<ScholarshipTypeContract> ScholarshipTypeContractNavigation { get; set; }
    }
}
