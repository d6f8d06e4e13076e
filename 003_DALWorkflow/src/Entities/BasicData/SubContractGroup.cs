/*
 * Sub-contract group code, with the request type links that refer to it.
 */
using System.Collections.Generic;

namespace DAL.Workflow.Entities.BasicData
{
    public partial class SubContractGroup
    {
        /// <summary>
        /// Starts that collection empty, so links can be added.
        /// </summary>
        public SubContractGroup()
        {
            WfRequestTypeSubContractGroups = new HashSet<WfRequestTypeSubContractGroup>();
        }

        public int SubContractGroupCode { get; set; }

        public virtual ICollection<WfRequestTypeSubContractGroup> WfRequestTypeSubContractGroups { get; set; }
    }
}
