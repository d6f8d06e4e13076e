/*
 * Groups residence types with a nullable flag, so unset, true and false are three distinct states.
 */
using System.Collections.Generic;
using Models.Workflow.BasicData.Dto;

namespace Models.Workflow.AdministrativeRequests.Dto
{
    public class ResidenceTypesAndRequestPrintDto
    {
        public List<ResidenceTypeDto> ResidenceTypesNavigation { get; set; }
        public bool? RequestPrint { get; set; }
    }
}
