/*
 * Holds what several offers have in common: the airline and airlines-company lists, the passenger
 * counts and the going and back airline names. The constructor starts both lists empty rather than
 * null, so callers can enumerate them or add to them without a null check.
 */
using System.Collections.Generic;

namespace Models.Workflow.AdministrativeRequests.Dto
{
    public class AirTicketOfferAllCommonDto
    {
        public AirTicketOfferAllCommonDto()
        {
            AirlinesCompanyDto = new List<AirlinesCompanyDto>();
            AirlineDto = new List<AirlineDto>();

        }
        public List<AirlinesCompanyDto> AirlinesCompanyDto { get; set; }

        public List<AirlineDto> AirlineDto { get; set; }
        public int AdultsCount { get; set; }
        public int ChildrensCount { get; set; }
        public int InfantsCount { get; set; }

        public int OfferGoingAirlineCode { get; set; }
        public string GoingAirlineName { get; set; }
        public string BackAirlineName { get; set; }
    }
}
