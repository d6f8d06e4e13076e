/*
 * Carries one offer made for an air ticket request: going and back dates with Hijri text, the
 * company, the price for each passenger type, selection flags and attached files. The offer refers
 * to its request through AirTicketRequestCode and to its company through AirlinesCompanyCode, and
 * AirTicketOfferValidator checks its fields.
 */
using System;
using System.Collections.Generic;

namespace Models.Workflow.AdministrativeRequests.Dto
{
    public class AirTicketOfferDto
    {
        #region Parameters 
        public int? AirTicketOfferCode { get; set; }
        public int AirTicketRequestCode { get; set; }
        public DateTime GoingFromDate { get; set; }
        public string GoingFromDateHijri { get; set; }

        /// <summary>
        /// The back dates are nullable while the going dates are not, so only the going leg must
        /// carry dates.
        /// </summary>
        public DateTime? BackFromDate { get; set; }
        public string BackFromDateHijri { get; set; }
        public DateTime? BackToDate { get; set; }
        public string BackToDateHijri { get; set; }

        public int AirlinesCompanyCode { get; set; }
        /// <summary>
        /// Only the adult price is required by its type; the child and infant prices may be null.
        /// </summary>
        public decimal AdultPrice { get; set; }
        public decimal? ChildPrice { get; set; }
        public decimal? InfantPrice { get; set; }
        public bool? IsSelected { get; set; }
        public bool? IsRecommended { get; set; }
        public string Remarks { get; set; }

        public DateTime GoingToDate { get; set; }
        public string GoingToDateHijri { get; set; }

        public int? OfferGoingAirlineCode { get; set; }
        public int? OfferBackAirlineCode { get; set; }
        public string AirlinesCompanyName { get; set; }
        public int AirTicketConditionCode { get; set; }
        public virtual AirTicketRequestDto AirTicketRequestCodeNavigation { get; set; }
        public virtual AirlinesCompanyDto AirlinesCompanyCodeNavigation { get; set; }
        public virtual List<AirTicketOfferFileDto> WfAirTicketOfferFiles { get; set; }
        #endregion 
    }
}
