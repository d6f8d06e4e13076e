/*
 * One signature step of a promotion request, laid out like LoanRequestSignatureDto. Here codes
 * replace ids, PromotionRequestCode is an int, and the user object sits in
 * SecurityUserCodeNavgation.
 */
using System;

namespace Models.Workflow.FinancialRequests.Dto
{
    public class PromotionRequestSignatureDto
    {
        public long PromotionRequestSignatureCode { get; set; }
        public int PromotionRequestCode { get; set; }
        public int UserCode { get; set; }
        public byte Approved { get; set; }
        public int Turn { get; set; }
        public string SignatureComment { get; set; }
        public DateTime? SignatureDate { get; set; }
        public string SignatureDateHijri { get; set; }
        public string SignatureTime { get; set; }
        public SecurityUserDto SecurityUserCodeNavgation { get; set; }
    }
}
