/*
 * Bundles an overtime request with its final signature and the values shown beside them. Names,
 * shift times and attendance times are strings, and minute counts are doubles. Minutes come as a
 * total and as evening and morning parts, both planned and from attendance. Nothing here checks
 * that the parts add up to the total.
 */
namespace Models.Workflow.AdministrativeRequests.Dto
{
    public class OverTimeFinalSigDetailsDto
    {
        public OverTimeRequestDto OverTimeRequest { get; set; }
        public OverTimeRequestFinalSignatureDto OverTimeRequestFinalSignature { get; set; }
        public string OverTimeDependOnName { get; set; }
        public string OvertimeTypeName { get; set; }
        public string ShiftName { get; set; }
        public string ShiftFromTime { get; set; }
        public string ShiftToTime { get; set; }
        public string OverTimeFromAttandance { get; set; }
        public string OverTimeToAttandance { get; set; }
        public double OverMinutes { get; set; }
        public double OverMinutesEvening { get; set; }
        public double OverMinutesMorning { get; set; }
        public double AttandanceOverMinutesEvening { get; set; }
        public double AttandanceOverMinutesMorning { get; set; }
        public string MsgOverTimeDependOn { get; set; }
        public string DependOnTimeFrom { get; set; }
        public string DependOnTimeTo { get; set; }
    }
}
