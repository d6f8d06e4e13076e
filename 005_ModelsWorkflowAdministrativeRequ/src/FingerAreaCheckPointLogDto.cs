using System;

namespace Models.Workflow
{
    /// <summary>
    /// A punch sent from a mobile device, matched against the finger areas.
    /// </summary>
    public class FingerAreaCheckPointLogDto
    {
        public int FingerAreaCheckPointLogCode { get; set; }
        public int EmployeeCode { get; set; }
        public int DirectionType { get; set; }
        public DateTime CheckDateTime { get; set; }
        public string DeviceMacAddress { get; set; }
        public string DeviceId { get; set; }
        public int? FingerAreaCode { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }
}
