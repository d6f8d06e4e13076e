/*
 * A housing request keyed by its master request, with the housing date and the building, room type
 * and room number, all held as strings.
 */
using System;

namespace Models.Workflow.AdministrativeRequests.Dto
{
    public class HousingEmployeeRequestDto
    {
        public int MasterRequestCode { get; set; }
        public DateTime HousingDate { get; set; }
        public string BuildingCode { get; set; }
        public string RoomTypeCode { get; set; }
        public string RoomNumber { get; set; }
        /// <summary>
        /// This navigation is spelled MasterRequestsCodeNavigation, unlike the
        /// MasterRequestCodeNavigation used in the other DTOs.
        /// </summary>
        public WfMasterRequestDto MasterRequestsCodeNavigation { get; set; }
    }
}
