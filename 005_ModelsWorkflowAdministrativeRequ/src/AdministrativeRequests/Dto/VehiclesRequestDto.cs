/*
 * Links a master request to a direction, a vehicle type, a time window given as two TimeSpans and
 * an optional decimal cost. Nothing here checks that the window's start comes before its end.
 */
using System;

namespace Models.Workflow.AdministrativeRequests.Dto
{
    public class VehiclesRequestDto
    {
        public int MasterRequestCode { get; set; }
        public int DirectionCode { get; set; }
        public int VehicleTypeCode { get; set; }
        public TimeSpan RequestFromTime { get; set; }
        public TimeSpan RequestToTime { get; set; }
        public decimal? VehicleCost { get; set; }
        public WfMasterRequestDto MasterRequestCodeNavigation { get; set; }
    }
}
