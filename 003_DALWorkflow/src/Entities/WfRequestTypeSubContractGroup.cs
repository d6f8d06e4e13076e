/*
 * Links a request type, by RequestTypeId, to an optional sub-contract group and its navigation.
 */
using DAL.Workflow.Entities.BasicData;

namespace DAL.Workflow.Entities
{
    public partial class WfRequestTypeSubContractGroup
    {
        public int RequestTypeSubContractGroupId { get; set; }
        public int RequestTypeId { get; set; }
        public int? SubContractGroupCode { get; set; }

        public virtual SubContractGroup SubContractGroupCodeNavigation { get; set; }
    }
}
