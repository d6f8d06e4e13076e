/*
 * Holds one signature on a fingerprint request: the signing user, step number, turn, approval
 * byte, comments, and signing date and time.
 */
using System;

namespace DAL.Workflow.Entities.AttendanceRequests
{
    public partial class FingerPrintRequestSignature
    {
        public long FingerPrintRequestSignatureId { get; set; }
        /// <summary>
        /// This is the raw id of the owning request; FingerPrintRequestCodeNavigation gives that
        /// request as an object.
        /// </summary>
        public long FingerPrintRequestId { get; set; }
        public int UserId { get; set; }
        public int? UserTypeCode { get; set; }
        public int StepNumber { get; set; }
        public byte Turn { get; set; }
        public byte Approved { get; set; }
        public string SignatureComment { get; set; }
        public string SignatureCommentInverse { get; set; }
        public DateTime? SignatureDate { get; set; }
        public string SignatureDateHijri { get; set; }
        public string SignatureTime { get; set; }

        public virtual FingerPrintRequest FingerPrintRequestCodeNavigation { get; set; }
        public virtual SecurityUser UserCodeNavigation { get; set; }
    }
}
