/*
 * Links a file to its offer through AirTicketOfferCode, with a stored path and a Base64 text field
 * for the content.
 */
namespace Models.Workflow.AdministrativeRequests.Dto
{
    public  class AirTicketOfferFileDto
    {
        public int AirTicketOfferFileCode { get; set; }
        public int AirTicketOfferCode { get; set; }
        public string FilePath { get; set; }
        public string FileBase64 { get; set; }
        public virtual AirTicketOfferDto AirTicketOfferCodeNavigation { get; set; }

    }
}
