/*
 * Carries one punch with its device address, coordinates and the names joined to it; the System
 * import is for the DateTime of CheckDateTime.
 */
using System;

namespace DAL.Workflow.Models
{
    /// <summary>
    /// A punch row joined with its finger area, cost center and employee names.
    /// </summary>
    public class EmployeeFingerAreaPointgModel
    {
        public int FingerAreaCheckPointLogCode { get; set; }
        public int EmployeeCode { get; set; }
        public int DirectionType { get; set; }
        public DateTime CheckDateTime { get; set; }
        public string DeviceMacAddress { get; set; }
        /// <summary>
        /// Latitude and Longitude are non-nullable doubles, so a row without a set position holds
        /// 0.
        /// </summary>
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        /// <summary>
        /// This is the only nullable int member, so a punch can carry no area code; the area names
        /// are strings that may stay null too.
        /// </summary>
        public int? FingerAreaCode { get; set; }
        public string FingerAreaNameAr { get; set; }
        public string FingerAreaNameEn { get; set; }
        public string CostCenter { get; set; }
        public string CostCenterNameEn { get; set; }
        public string CostCenterNameAr { get; set; }
        public string EmployeeNameEn { get; set; }
        public string EmployeeNameAr { get; set; }
        public string SectionCode { get; set; }
    }
}
