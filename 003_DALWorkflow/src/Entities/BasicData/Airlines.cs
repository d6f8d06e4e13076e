/*
 * Holds one airline with two names, full and one ticket prices for the base, child and infant
 * cases, and audit fields. All prices are nullable.
 */
using System;

namespace DAL.Workflow.Entities.BasicData
{
    public partial class Airlines
    {
        public int AirlineCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public double? FullTicketPrice { get; set; }
        public double? OneTicketPrice { get; set; }
        /// <summary>
        /// The audit users are stored as strings here, unlike the int user ids on the other
        /// entities.
        /// </summary>
        public string RecordAddBy { get; set; }
        public DateTime? RecordAddDate { get; set; }
        public string RecordLastChangeBy { get; set; }
        public DateTime? RecordChangeDate { get; set; }
        public double? ChildFullTicketPrice { get; set; }
        public double? ChildOneTicketPrice { get; set; }
        public double? InfantFullTicketPrice { get; set; }
        public double? InfantOneTicketPrice { get; set; }
    }
}
