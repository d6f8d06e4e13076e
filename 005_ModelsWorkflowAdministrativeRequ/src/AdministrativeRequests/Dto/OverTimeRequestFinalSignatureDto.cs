/*
 * One final signature on an overtime request: the signer's user id and navigation, an approval
 * byte, comment, date and time, turn, and the actual minutes split into evening and morning parts.
 * It carries its own cost center and effect code beside those of the request, and nothing here
 * makes them match.
 */
using System;

namespace Models.Workflow.AdministrativeRequests.Dto
{
    public class OverTimeRequestFinalSignatureDto
    {
        public long? OverTimeRequestFinalSignatureId { get; set; }
        public long OverTimeRequestId { get; set; }
        public int UserId { get; set; }
        public byte Approved { get; set; }
        public string SignatureComment { get; set; }
        public DateTime? SignatureDate { get; set; }
        public string SignatureDateHijri { get; set; }
        public string SignatureTime { get; set; }
        public byte Turn { get; set; }
        public double? ActualMinutes { get; set; }
        public double? ActualMinutesEvening { get; set; }
        public double? ActualMinutesMorning { get; set; }
        public string CostCenter { get; set; }
        public int? OvertimeEffectCode { get; set; }
        public SecurityUserDto UserCodeNavigation { get; set; }
    }
}
