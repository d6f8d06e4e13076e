/*
 * One signer's row in a disclaimer request's approval steps. It holds the request code and request
 * type id, the signing user and optional user type, the step number, turn and approval bytes,
 * comments, and the signature date and time.
 */
using System;

namespace DAL.Workflow.Entities.AdministrativeRequests
{
    public partial class DisclaimerRequestSignature
    {
        public int DisclaimerRequestSignatureCode { get; set; }
        public int RequestCode { get; set; }
        public int RequestTypeId { get; set; }
        public int UserCode { get; set; }
        public int? UserTypeCode { get; set; }
        public int StepNumber { get; set; }
        /// <summary>
        /// Turn and Approved are raw bytes; this class attaches no meaning or range to their
        /// values.
        /// </summary>
        public byte Turn { get; set; }
        public byte Approved { get; set; }
        public string SignatureComment { get; set; }
        public string SignatureCommentInverse { get; set; }
        /// <summary>
        /// SignatureDate may be null, and its Hijri string and SignatureTime are kept as separate
        /// fields.
        /// </summary>
        public DateTime? SignatureDate { get; set; }
        public string SignatureDateHijri { get; set; }
        public string SignatureTime { get; set; }

        public virtual SecurityUser SecurityUserNavigation { get; set; }
    }
}
