/*
 * One signature step of a loan request. It holds the signing user, the Approved byte, the Turn and
 * a comment, plus the signature date as a nullable DateTime, as Hijri text and as time text.
 * UserCodeNavigation carries the user object.
 */
using System;

namespace Models.Workflow.FinancialRequests.Dto
{
    public class LoanRequestSignatureDto
    {
        public long LoanRequestSignatureId { get; set; }
        public long LoanRequestId { get; set; }
        public int UserId { get; set; }
        public byte Approved { get; set; }
        public int Turn { get; set; }
        public string SignatureComment { get; set; }
        public DateTime? SignatureDate { get; set; }
        public string SignatureDateHijri { get; set; }
        public string SignatureTime { get; set; }
        public SecurityUserDto UserCodeNavigation { get; set; }
    }
}
