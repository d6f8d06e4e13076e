/*
 * Properties are named by request detail prefix (VehicleRequest, RenewContractRequest,
 * NewJobRequest, HousingEmployeeRequest, TransferRequest, SocialCareRequest) and all are nullable
 * values or strings, so an unset one reads null.
 */
using System;

namespace Models.Workflow
{
    /// <summary>
    /// Values an approver may change on the request's details while signing, per request type.
    /// </summary>
    public class UpdateRequestExtraPropertyDto
    {
        /// <summary>
        /// This cost is decimal while SocialCareRequestCost is double, so the two costs do not
        /// share a numeric type.
        /// </summary>
        public decimal? VehicleRequestVehicleCost { get; set; }
        public int? RenewContractRequestRenewContractCode { get; set; }
        public DateTime? RenewContractRequestRenewContractFromDate { get; set; }
        public DateTime? RenewContractRequestRenewContractToDate { get; set; }
        public string NewJobRequestSectionCode { get; set; }
        public string HousingEmployeeRequestBuildingCode { get; set; }
        public string HousingEmployeeRequestRoomStaffTypeCode { get; set; }
        public string HousingEmployeeRequestRoomNumber { get; set; }
        public string TransferRequestCostCenter { get; set; }
        public double? SocialCareRequestCost { get; set; }
    }
}
