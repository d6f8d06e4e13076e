
/*
 * One file path attached to an air ticket offer, linked by AirTicketOfferCode.
 */
namespace DAL.Workflow.Entities.AdministrativeRequests
{
    public partial class WfAirTicketOfferFile
    {
        public int AirTicketOfferFileCode { get; set; }
        public int AirTicketOfferCode { get; set; }
        public string FilePath { get; set; }
    }
}
