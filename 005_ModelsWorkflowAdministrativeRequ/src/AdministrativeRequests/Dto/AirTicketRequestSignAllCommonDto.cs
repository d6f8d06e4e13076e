/*
 * Data shared across an air ticket request's signatures: the saved ticket, the balance and
 * agreement amounts, the payment period and year, and year and month lists.
 */
using System.Collections.Generic;

namespace Models.Workflow.AdministrativeRequests.Dto
{
    public class AirTicketRequestSignAllCommonDto
    {
        public SaveAirTicketDto SaveAirTicketDto { get; set; }
        public decimal? AmountBalance { get; set; }
        public decimal? AmountAgreement { get; set; }
        public byte? PaymentPeriod { get; set; }
        public short? PaymentYear { get; set; }
        public List<YearDto> YearDto { get; set; }
        public List<MonthDto> MonthDto { get; set; }
    }
}
