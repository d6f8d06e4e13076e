/*
 * Links a master request to a card language code and an int quantity of cards.
 */
namespace Models.Workflow.AdministrativeRequests.Dto
{
    public class PrintBusinessCardRequestDto
    {
        public int MasterRequestCode { get; set; }
        public int CardLanguageCode { get; set; }
        public int Quantity { get; set; }
        public WfMasterRequestDto MasterRequestCodeNavigation { get; set; }
    }
}
