/*
 * One signature step on a change-dayoff request, linked by ChangeDayoffRequestId. It records the
 * user, the step number, an optional user type, the approval state and the turn, and a comment
 * with its date and time.
 */
using System;

namespace Models.Workflow.AdministrativeRequests.Dto
{
    public class ChangeDayoffRequestSignatureDto
    {
        public long ChangeDayoffRequestSignatureId { get; set; }
        public long ChangeDayoffRequestId { get; set; }
        public int UserId { get; set; }
        public int StepNumber { get; set; }
        public int? UserTypeCode { get; set; }
        public byte Approved { get; set; }
        public byte Turn { get; set; }
        public string SignatureComment { get; set; }
        public DateTime? SignatureDate { get; set; }
        public string SignatureDateHijri { get; set; }
        public string SignatureTime { get; set; }
    }
}
