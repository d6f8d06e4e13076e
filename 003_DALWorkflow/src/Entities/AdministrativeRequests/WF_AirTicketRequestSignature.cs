/*
 * One approver's signature on a WF_AirTicketRequest: the user and optional user type, the step
 * number and turn, the approval byte, comments, and the signature date and time.
 */
using System;

namespace DAL.Workflow.Entities.AdministrativeRequests
{
    public partial class WF_AirTicketRequestSignature
    {
        /// <summary>
        /// The signature key is a long, while the AirTicketRequestCode it points to is an int.
        /// </summary>
        public long AirTicketRequestSignatureCode { get; set; }
        public int AirTicketRequestCode { get; set; }
        public int UserCode { get; set; }
        public int? UserTypeCode { get; set; }
        public int StepNumber { get; set; }
        public byte Turn { get; set; }
        public byte Approved { get; set; }
        public string SignatureComment { get; set; }
        public string SignatureCommentInverse { get; set; }
        public DateTime? SignatureDate { get; set; }
        public string SignatureDateHijri { get; set; }
        public string SignatureTime { get; set; }

        public virtual WF_AirTicketRequest AirTicketRequestCodeNavigation { get; set; }
        public virtual SecurityUser UserCodeNavigation { get; set; }
    }
}
