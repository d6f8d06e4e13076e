/*
 * A disclaimer request for one employee, with its track code and the date it was created.
 */
using System;

namespace Models.Workflow.AdministrativeRequests.Dto
{
    public class DisclaimerRequestDto
    {
        public int RequestCode { get; set; }
        public int EmployeeCode { get; set; }
        public int DisclaimerTrackCode { get; set; }
        public DateTime CreationDate { get; set; }
    }
}
