/*
 * Holds one signature row of a compensation request for a day of rest: the signing user and
 * optional user type, the step number and turn, the approval byte, two comment texts, and when it
 * was signed.
 */
using System;

namespace DAL.Workflow.Entities.AttendanceRequests
{
    public partial class CompensationRequestForADayOfRestSignature
    {
        public long CompensationRequestForADayOfRestSignatureId { get; set; }
        public long CompensationRequestForADayOfRestId { get; set; }
        public int UserId { get; set; }
        public int? UserTypeCode { get; set; }
        public int StepNumber { get; set; }
        public byte Turn { get; set; }
        public byte Approved { get; set; }
        public string SignatureComment { get; set; }
        public string SignatureCommentInverse { get; set; }
        /// <summary>
        /// The date is nullable, while the Hijri date and the time are separate strings, so the
        /// type does not tie the three values together.
        /// </summary>
        public DateTime? SignatureDate { get; set; }
        public string SignatureDateHijri { get; set; }
        public string SignatureTime { get; set; }

        public virtual CompensationRequestForADayOfRest CompensationRequestForAdayOfRest { get; set; }
        public virtual SecurityUser UserCodeNavigation { get; set; }
    }
}
