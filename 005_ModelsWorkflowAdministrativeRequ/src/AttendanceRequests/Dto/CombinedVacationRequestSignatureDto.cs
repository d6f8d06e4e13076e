/*
 * Holds one signatory's row on a combined vacation request: the signing user, their turn, the
 * decision, a comment, and the signing date in Gregorian and Hijri form with the time as text.
 */
using System;

namespace Models.Workflow.AttendanceRequests.Dto
{
    public class CombinedVacationRequestSignatureDto
    {
        public long? VacationRequestSignatureId { get; set; }
        public long VacationRequestId { get; set; }
        public int UserId { get; set; }
        /// <summary>
        /// Nullable here, unlike the byte Approved of the other signature types.
        /// </summary>
        public byte? Approved { get; set; }
        public byte Turn { get; set; }
        public string SignatureComment { get; set; }
        public DateTime? SignatureDate { get; set; }
        public string SignatureDateHijri { get; set; }
        public string SignatureTime { get; set; }
        public SecurityUserDto UserCodeNavigation { get; set; }
    }
}
