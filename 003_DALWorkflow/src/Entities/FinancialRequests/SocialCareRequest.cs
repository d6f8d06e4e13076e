/*
 * A social care request tied to a master request: care type, booking start and end dates, hotel
 * and room type, number of individuals, optional cost, installment figures, due value and employee
 * percentage, with master request and SocialCareType references.
 */
using System;
using DAL.Workflow.Entities.BasicData;

namespace DAL.Workflow.Entities.FinancialRequests
{
    public partial class SocialCareRequest
    {
        public int MasterRequestCode { get; set; }
        public int SocialCareTypeCode { get; set; }
        public DateTime StartBookingDate { get; set; }
        public DateTime EndBookingDate { get; set; }
        public string HotelName { get; set; }
        public string RoomType { get; set; }
        public int IndividualsNumber { get; set; }
        public double? Cost { get; set; }
        /// <summary>
        /// LoanInstallments and MaxInstallmentsCount are independent ints, and nothing here keeps
        /// the first within the second.
        /// </summary>
        public int LoanInstallments { get; set; }
        public int MaxInstallmentsCount { get; set; }
        public double DueValue { get; set; }
        public double EmployeePercentage { get; set; }

        public virtual WfMasterRequest MasterRequestCodeNavigation { get; set; }
        public virtual SocialCareType SocialCareTypeCodeNavigation { get; set; }
    }
}
