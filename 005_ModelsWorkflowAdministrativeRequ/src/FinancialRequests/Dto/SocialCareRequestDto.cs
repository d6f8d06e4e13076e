/*
 * A social care request row keyed by MasterRequestCode. It holds booking dates, hotel, room type,
 * number of individuals, cost and installment figures, and carries the master request and social
 * care type as Navigation objects.
 */
using System;
using Models.Workflow.BasicData.Dto;

namespace Models.Workflow.FinancialRequests.Dto
{
    public class SocialCareRequestDto
    {
        public int MasterRequestCode { get; set; }
        public int SocialCareTypeCode { get; set; }
        public DateTime StartBookingDate { get; set; }
        public DateTime EndBookingDate { get; set; }
        public string HotelName { get; set; }
        public string RoomType { get; set; }
        public int IndividualsNumber { get; set; }
        /// <summary>
        /// Cost is the only nullable number here. DueValue, EmployeePercentage and ToalCostInYear
        /// are plain doubles and read as zero when unset.
        /// </summary>
        public double? Cost { get; set; }
        public int LoanInstallments { get; set; }
        public int MaxInstallmentsCount { get; set; }
        public double DueValue { get; set; }
        public double EmployeePercentage { get; set; }
        public double ToalCostInYear { get; set; }
        public WfMasterRequestDto MasterRequestCodeNavigation { get; set; }
        public SocialCareTypeDto SocialCareTypeCodeNavigation { get; set; }
    }
}
