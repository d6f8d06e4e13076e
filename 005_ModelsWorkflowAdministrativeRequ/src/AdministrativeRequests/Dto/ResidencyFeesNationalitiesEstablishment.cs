/*
 * Groups three lookup lists, fee types, nationalities and establishments, into one object; each
 * list stays null until assigned.
 */
using System.Collections.Generic;
using Models.Workflow.BasicData.Dto;

namespace Models.Workflow.AdministrativeRequests.Dto
{
    public class ResidencyFeesNationalitiesEstablishment
    {
        public List<TypeResidencyFeesDto> ResidenceTypesNavigation { get; set; }
        public List<NationalityDto> NationalityNavigation { get; set; }
        public List<EstablishmentDto> EstablishmentNavigation { get; set; }
    }
}
