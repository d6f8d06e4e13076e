/*
 * One offered itinerary for a WF_AirTicketRequest. It holds going and optional back date ranges,
 * the AirlinesCompany, adult, child and infant prices, selected and recommended flags, and
 * optional per-leg airline codes. Attached files are kept as WfAirTicketOfferFile rows in
 * WfAirTicketOfferFiles.
 */
using System;
using System.Collections.Generic;

namespace DAL.Workflow.Entities.AdministrativeRequests
{
    public partial class WF_AirTicketOffer
    {
        public WF_AirTicketOffer()
        {
            // A new offer starts with an empty file set, so files can be attached without a null
            // check.
            WfAirTicketOfferFiles = new HashSet<WfAirTicketOfferFile>();
        }

        public int AirTicketOfferCode { get; set; }
        public int AirTicketRequestCode { get; set; }
        public DateTime GoingFromDate { get; set; }
        public string GoingFromDateHijri { get; set; }
        public DateTime GoingToDate { get; set; }
        public string GoingToDateHijri { get; set; }
        /// <summary>
        /// Back dates are nullable while the going dates are required, so an offer may leave out
        /// the back dates entirely.
        /// </summary>
        public DateTime? BackFromDate { get; set; }
        public string BackFromDateHijri { get; set; }
        public DateTime? BackToDate { get; set; }
        public string BackToDateHijri { get; set; }
        public int AirlinesCompanyCode { get; set; }
        public decimal AdultPrice { get; set; }
        public decimal? ChildPrice { get; set; }
        public decimal? InfantPrice { get; set; }
        /// <summary>
        /// IsSelected and IsRecommended are nullable flags; nothing in this class limits how many
        /// offers of one request may have either set.
        /// </summary>
        public bool? IsSelected { get; set; }
        public bool? IsRecommended { get; set; }
        public string Remarks { get; set; }
        public int? OfferGoingAirlineCode { get; set; }
        public int? OfferBackAirlineCode { get; set; }

        public virtual WF_AirTicketRequest AirTicketRequestCodeNavigation { get; set; }
        public virtual AirlinesCompany AirlinesCompanyCodeNavigation { get; set; }
        public virtual ICollection<WfAirTicketOfferFile> WfAirTicketOfferFiles { get; set; }
    }
}
