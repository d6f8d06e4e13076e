/*
 * Records one signatory's step on a permission request: the decision, a comment, the signing date,
 * Hijri date and time, and the signing user.
 */
using System;

namespace Models.Workflow.AttendanceRequests.Dto
{
    public class PermissionRequestSignatureDto
    {
        public long PermissionRequestSignatureId { get; set; }
        public long PermissionRequestId { get; set; }
        public int UserId { get; set; }
        public byte Approved { get; set; }
        /// <summary>
        /// This is an int here, where the other signature types use a byte.
        /// </summary>
        public int Turn { get; set; }
        public string SignatureComment { get; set; }
        public DateTime? SignatureDate { get; set; }
        public string SignatureDateHijri { get; set; }
        public string SignatureTime { get; set; }
        public SecurityUserDto UserCodeNavigation { get; set; }
    }
}
