/*
 * Housing details for one WfMasterRequest: a required housing date, plus building, room type and
 * room number, all three kept as strings rather than numbers.
 */
using System;

namespace DAL.Workflow.Entities.AdministrativeRequests
{
    public partial class HousingEmployeeRequest
    {
        public int MasterRequestCode { get; set; }
        public DateTime HousingDate { get; set; }
        public string BuildingCode { get; set; }
        public string RoomTypeCode { get; set; }
        public string RoomNumber { get; set; }

        public virtual WfMasterRequest MasterRequestsCodeNavigation { get; set; }
    }
}
