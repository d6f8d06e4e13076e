/*
 * One signature step on a loan request: LoanRequestId, the signing UserId, optional user type,
 * step number and turn, a byte approval value and a comment. Date, Hijri date and time are
 * separate optional values, and the signing SecurityUser is referenced.
 */
using System;

namespace DAL.Workflow.Entities.FinancialRequests
{
    public partial class LoanRequestSignature
    {
        public long LoanRequestSignatureId { get; set; }
        public long LoanRequestId { get; set; }
        public int UserId { get; set; }
        public int? UserTypeCode { get; set; }
        public int StepNumber { get; set; }
        public int Turn { get; set; }
        public byte Approved { get; set; }
        public string SignatureComment { get; set; }
        public DateTime? SignatureDate { get; set; }
        public string SignatureDateHijri { get; set; }
        public TimeSpan? SignatureTime { get; set; }

        public virtual SecurityUser UserCodeNavigation { get; set; }
    }
}
