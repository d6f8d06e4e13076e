/*
 * Holds the values of a new employees request as flat properties: the request date as text,
 * nullable counts, salary and start date, and signatory and receiver names in two forms.
 */
using System;

namespace Models.Workflow.RecruitRequests.Dto
{
    public class NewEmployeesRequestFields
    {
        public string RequestDate { get; set; }
        public string PositionName { get; set; }
        /// <summary>
        /// Nothing in this class keeps RequiredNumber equal to the other two counts.
        /// </summary>
        public int? RequiredNumber { get; set; }
        public int? AdditionalStaffCount { get; set; }
        public int? ReplacementCount { get; set; }
        public string ReasonForAdditionalStaff { get; set; }
        public double? ProposedSalary { get; set; }
        public DateTime? ExpectedCommencementDate { get; set; }
        public string SignatoryName { get; set; }
        public string SignatoryNameAr { get; set; }
        public string ReceiverUserNameAr { get; set; }
        public string ReceiverUserNameEn { get; set; }
    }
}
