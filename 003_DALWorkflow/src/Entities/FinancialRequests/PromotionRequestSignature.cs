/*
 * One signature step on a promotion request: the signing UserCode, optional user type, step
 * number, turn, an int approval value, a comment, and optional date, Hijri date and time. It
 * references the SecurityUser and the PromotionRequest. The id is a long, while
 * PromotionRequestCode is an int.
 */
using System;

namespace DAL.Workflow.Entities.FinancialRequests
{
    public partial class PromotionRequestSignature
    {
        public long PromotionRequestSignatureId { get; set; }
        public int PromotionRequestCode { get; set; }
        public int UserCode { get; set; }
        public int? UserTypeCode { get; set; }
        public int StepNumber { get; set; }
        public int Turn { get; set; }
        public int Approved { get; set; }
        public string SignatureComment { get; set; }
        public DateTime? SignatureDate { get; set; }
        public string SignatureDateHijri { get; set; }
        public TimeSpan? SignatureTime { get; set; }

        public virtual SecurityUser SecurityUserCodeNavgation { get; set; }
        public virtual PromotionRequest PromotionRequestCodeNavigation { get; set; }
    }
}
