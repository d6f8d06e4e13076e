/*
 * One approver's signature on an OverTimeRequest: the user and optional user type, the step number
 * and turn, the approval byte, comments, and the signature date and time.
 */
using System;

namespace DAL.Workflow.Entities.AdministrativeRequests
{
    public partial class OverTimeRequestSignature
    {
        public long OverTimeRequestSignatureId { get; set; }
        public long OverTimeRequestId { get; set; }
        public int UserId { get; set; }
        public int? UserTypeCode { get; set; }
        public int StepNumber { get; set; }
        public byte Turn { get; set; }
        public byte Approved { get; set; }
        public string SignatureComment { get; set; }
        public string SignatureCommentInverse { get; set; }
        /// <summary>
        /// The date, its Hijri string and SignatureTime are three separate fields, and
        /// SignatureDate may be null.
        /// </summary>
        public DateTime? SignatureDate { get; set; }
        public string SignatureDateHijri { get; set; }
        public string SignatureTime { get; set; }

        public virtual OverTimeRequest OverTimeRequestCodeNavigation { get; set; }
        public virtual SecurityUser UserCodeNavigation { get; set; }
    }
}
