/*
 * Holds one signature on a permission request, with the signing user, step, turn, approval byte,
 * comments, and signing date and time, plus references to the request, the user and the status.
 */
using System;
using DAL.Workflow.Models;

namespace DAL.Workflow.Entities.AttendanceRequests
{
    public partial class PermissionRequestSignature
    {
        public long PermissionRequestSignatureId { get; set; }
        public long PermissionRequestId { get; set; }
        public int UserId { get; set; }
        public int? UserTypeCode { get; set; }
        public int StepNumber { get; set; }
        /// <summary>
        /// Turn is an int here, while the other signature types in this document use a byte.
        /// </summary>
        public int Turn { get; set; }
        public byte Approved { get; set; }
        public string SignatureComment { get; set; }
        public string SignatureCommentInverse { get; set; }
        public DateTime? SignatureDate { get; set; }
        public string SignatureDateHijri { get; set; }
        public string SignatureTime { get; set; }

        public virtual PermissionRequest PermissionRequestCodeNavigation { get; set; }
        public virtual SecurityUser UserCodeNavigation { get; set; }
        public virtual WfRequestStatus WfRequestStatus { get; set; }
    }
}
