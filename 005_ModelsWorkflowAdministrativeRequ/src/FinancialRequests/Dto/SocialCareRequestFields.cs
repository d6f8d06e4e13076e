/*
 * Text values for a social care request: request date, type name as SocialCareTypeName and
 * SocialCareTypeNameEn, booking dates, hotel, room type, individuals number, cost and loan
 * installments, plus the signatory, the receiving user and a signature link. Numbers and dates are
 * strings here.
 */
namespace Models.Workflow.FinancialRequests.Dto
{
    public class SocialCareRequestFields
    {
        public string RequestDate { get; set; }
        public string SocialCareTypeName { get; set; }
        public string SocialCareTypeNameEn { get; set; }
        public string StartBookingDate { get; set; }
        public string EndBookingDate { get; set; }
        public string HotelName { get; set; }
        public string RoomType { get; set; }
        public string IndividualsNumber { get; set; }
        public string Cost { get; set; }
        public string LoanInstallments { get; set; }
        public string SignatoryName { get; set; }
        public string SignatoryNameAr { get; set; }
        public string ReceiverUserNameAr { get; set; }
        public string ReceiverUserNameEn { get; set; }
        public string SignatureLink { get; set; }
    }
}
