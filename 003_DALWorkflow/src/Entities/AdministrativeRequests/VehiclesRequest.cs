/*
 * Vehicle request details for one WfMasterRequest: a required Direction and VehicleType, a time
 * window, and an optional cost.
 */
using System;
using DAL.Workflow.Entities.BasicData;

namespace DAL.Workflow.Entities.AdministrativeRequests
{
    public partial class VehiclesRequest
    {
        public int MasterRequestCode { get; set; }
        public int DirectionCode { get; set; }
        public int VehicleTypeCode { get; set; }
        /// <summary>
        /// Both times are TimeSpans with no date, and nothing here checks that the end follows the
        /// start.
        /// </summary>
        public TimeSpan RequestFromTime { get; set; }
        public TimeSpan RequestToTime { get; set; }
        public decimal? VehicleCost { get; set; }

        public virtual WfMasterRequest MasterRequestCodeNavigation { get; set; }
        public virtual Direction DirectionCodeNavigation { get; set; }
        public virtual VehicleType VehicleTypeCodeNavigation { get; set; }
    }
}
