/*
 * Holds one location check of an employee: when it happened, its direction type, the device's MAC
 * address, latitude and longitude, and an optional finger area code.
 */
using System;

namespace DAL.Workflow.Models
{
    public class FingerAreaCheckPointLogModel
    {
        public int FingerAreaCheckPointLogCode { get; set; }
        public int EmployeeCode { get; set; }
        public int DirectionType { get; set; }
        public DateTime CheckDateTime { get; set; }
        public string DeviceMacAddress { get; set; }
        public int? FingerAreaCode { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }
}
