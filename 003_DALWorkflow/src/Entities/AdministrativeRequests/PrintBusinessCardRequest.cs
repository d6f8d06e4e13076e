/*
 * Business-card printing details for one WfMasterRequest: a card language code and the number of
 * cards, held as Quantity.
 */
namespace DAL.Workflow.Entities.AdministrativeRequests
{
    public partial class PrintBusinessCardRequest
    {
        public int MasterRequestCode { get; set; }
        public int CardLanguageCode { get; set; }
        public int Quantity { get; set; }

        public virtual WfMasterRequest MasterRequestCodeNavigation { get; set; }
    }
}
