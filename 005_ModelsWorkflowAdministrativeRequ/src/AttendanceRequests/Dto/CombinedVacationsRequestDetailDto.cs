/*
 * Describes one vacation line of a combined vacation request: its type, its date span in Gregorian
 * and Hijri form, optional hours, and an optional mission place with a year and a period.
 */
using System;

namespace Models.Workflow.AttendanceRequests.Dto
{
    public class CombinedVacationsRequestDetailDto
    {
        public long VacationRequestId { get; set; }
        public byte VacationTypeId { get; set; }
        public string VacationTypeName { get; set; }
        public double DaysCount { get; set; }
        public DateTime FromDate { get; set; }
        public string FromDateHijri { get; set; }
        public DateTime ToDate { get; set; }
        public string ToDateHijri { get; set; }
        /// <summary>
        /// Both times are nullable, and ShowVacationTime is a separate flag that nothing in this
        /// type ties to whether they hold values.
        /// </summary>
        public TimeSpan? TimeFrom { get; set; }
        public TimeSpan? TimeTo { get; set; }
        public bool ShowVacationTime { get; set; }
        public string MissionPlace { get; set; }
        public int? MissionPlaceCode { get; set; }
        /// <summary>
        /// This string is kept apart from the int MissionPlaceCode, and no conversion between the
        /// two happens here.
        /// </summary>
        public string MissionPlaceCodeStr { get; set; }
        public string MissionPlaceName { get; set; }
        public int? PYear { get; set; }
        public int? Period { get; set; }
        public string PeriodStr { get; set; }
    }
}
