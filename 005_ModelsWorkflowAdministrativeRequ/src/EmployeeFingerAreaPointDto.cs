/*
 * Holds one check point log entry: the employee code and names, section, a direction number, the
 * check time, the device MAC address, optional coordinates, and an optional finger area and cost
 * center with names in both forms.
 */
using System;

namespace Models.Workflow
{
    /// <summary>
    /// A punch row of the finger area lists, with employee, area and cost center names.
    /// </summary>
    public class EmployeeFingerAreaPointDto
    {
        public int? FingerAreaCheckPointLogCode { get; set; }
        public int EmployeeCode { get; set; }
        public string EmployeeNameEn { get; set; }
        public string EmployeeNameAr { get; set; }
        public string SectionCode { get; set; }
        public int DirectionType { get; set; }
        public DateTime CheckDateTime { get; set; }
        public string DeviceMacAddress { get; set; }
        /// <summary>
        /// Latitude and Longitude are each nullable, so one may be set without the other.
        /// </summary>
        public double? Latitude { get; set; }
        public double? Longitude { get; set; }
        public int? FingerAreaCode { get; set; }
        public string FingerAreaNameEn { get; set; }
        public string FingerAreaNameAr { get; set; }
        public string CostCenter { get; set; }
        public string CostCenterNameEn { get; set; }
        public string CostCenterNameAr { get; set; }
    }
}
