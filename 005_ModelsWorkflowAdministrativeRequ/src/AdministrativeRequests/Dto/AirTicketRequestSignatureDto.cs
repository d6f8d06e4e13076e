/*
 * One signature step on an air ticket request, with the user who signed, the signature's date and
 * time, and optional amounts and a payment period and year.
 */
using System;

namespace Models.Workflow.AdministrativeRequests.Dto
{
    public class AirTicketRequestSignatureDto
    {
        public long AirTicketRequestSignatureCode { get; set; }
        public int AirTicketRequestCode { get; set; }
        public int UserCode { get; set; }
        /// <summary>
        /// Approved is a byte rather than a bool, so it can hold more than two states.
        /// </summary>
        public byte Approved { get; set; }
        public string SignatureComment { get; set; }
        public DateTime? SignatureDate { get; set; }
        public string SignatureDateHijri { get; set; }
        public string SignatureTime { get; set; }
        public byte Turn { get; set; }
        public decimal? AmountBalance { get; set; }
        public decimal? AmountAgreement { get; set; }
        public byte? PaymentPeriod { get; set; }
        public short? PaymentYear { get; set; }
        /// <summary>
        /// Carries the signing user's record for the UserCode above.
        /// </summary>
        public SecurityUserDto UserCodeNavigation { get; set; }
    }
}
