
/*
 * Ties one WfMasterRequest to one GeneralRequestType; each code has a matching navigation property
 * for loading the related row.
 */
namespace DAL.Workflow.Entities.AdministrativeRequests
{
    public partial class GeneralsRequest
    {
        public int MasterRequestCode { get; set; }
        public int GeneralRequestTypeCode { get; set; }

        public virtual WfMasterRequest MasterRequestCodeNavigation { get; set; }
        public virtual GeneralRequestType GeneralRequestTypeCodeNavigation { get; set; }
    }
}
