/*
 * One signature on a penalty request. Besides approval, comment, date, time and turn, it holds its
 * own repeat count and discounts, so a signer's values can differ from the request's, and nothing
 * here reconciles them.
 */
using System;

namespace Models.Workflow.AdministrativeRequests.Dto
{
    public class PenaltyRequestSignatureDto
    {
        public int PenaltyRequestSignatureCode { get; set; }
        public long PenaltyRequestCode { get; set; }
        public int UserCode { get; set; }
        public byte Approved { get; set; }
        public string SignatureComment { get; set; }
        public DateTime? SignatureDate { get; set; }
        public string SignatureDateHijri { get; set; }
        public string SignatureTime { get; set; }
        public byte Turn { get; set; }
        public int PenaltyRepeat { get; set; }
        public decimal? DiscountByDay { get; set; }
        public decimal? DiscountByValue { get; set; }
        public SecurityUserDto UserCodeNavigation { get; set; }
    }
}
