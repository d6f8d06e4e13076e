/*
 * Links a master request to a residence type, up to five nullable fees, an expiry date and a
 * payment number.
 */
using System;
using Models.Workflow.BasicData.Dto;

namespace Models.Workflow.AdministrativeRequests.Dto
{
    public class ResidenceRequestDto
    {
        /// <summary>
        /// Nullable here, unlike the master request code in MaintenancesRequestDto or
        /// VehiclesRequestDto, so an instance can exist without one.
        /// </summary>
        public int? MasterRequestCode { get; set; }
        public int ResidenceTypeCode { get; set; }
        public string ResidenceRequestTypeName { get; set; }
        public decimal? Fee1 { get; set; }
        public decimal? Fee2 { get; set; }
        public decimal? Fee3 { get; set; }
        public decimal? Fee4 { get; set; }
        public decimal? Fee5 { get; set; }
        public DateTime? ResidenceExpireDate { get; set; }
        public string PaymentNo { get; set; }
        public ResidenceTypeDto ResidenceTypeCodeNavigation { get; set; }
        public WfMasterRequestDto MasterRequestCodeNavigation { get; set; }
    }
}
