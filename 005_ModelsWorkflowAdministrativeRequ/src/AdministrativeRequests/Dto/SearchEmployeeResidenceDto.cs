/*
 * Search criteria for employee residences. The code lists hold nullable ints, and
 * ResidenceTypeCode is a plain int that defaults to 0.
 */
using System;
using System.Collections.Generic;

namespace Models.Workflow.AdministrativeRequests.Dto
{
    public class SearchEmployeeResidenceDto
    {
        public string DivisionCode { get; set; }
        public List<int?> HRStatusCodeList { get; set; }
        public List<int?> establishmentCodeList { get; set; }
        public int ResidenceTypeCode { get; set; }
        public DateTime? ResidenceExpireDate { get; set; }
    }
}
