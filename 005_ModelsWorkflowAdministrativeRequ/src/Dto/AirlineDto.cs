/*
 * Holds an airline's code, names and audit fields, with optional prices kept as separate full and
 * one-ticket amounts for adults, children and infants.
 */
using System;

namespace Models.Workflow.AdministrativeRequests.Dto
{
    public class AirlineDto
    {
        public int AirlineCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public double? FullTicketPrice { get; set; }
        public double? OneTicketPrice { get; set; }
        public string RecordAddBy { get; set; }
        public DateTime? RecordAddDate { get; set; }
        public string RecordLastChangeBy { get; set; }
        public DateTime? RecordChangeDate { get; set; }

        #region Child And Infant Prices

        /// <summary>
        /// The child and infant prices mirror the adult pair FullTicketPrice and OneTicketPrice,
        /// and each may be null.
        /// </summary>
        public double? ChildFullTicketPrice { get; set; }
        public double? ChildOneTicketPrice { get; set; }
        public double? InfantFullTicketPrice { get; set; }
        public double? InfantOneTicketPrice { get; set; }

        #endregion
    }
}
