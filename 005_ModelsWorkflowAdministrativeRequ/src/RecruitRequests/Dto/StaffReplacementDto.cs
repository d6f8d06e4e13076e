/*
 * Records one employee replaced under a new employees request, linked through the long
 * NewEmployeesRequestCode, with a nullable separation date, a nullable resignation code and its
 * name.
 */
using System;

namespace Models.Workflow.RecruitRequests.Dto
{
    public class StaffReplacementDto
    {
        public int StaffReplacementCode { get; set; }
        public long NewEmployeesRequestCode { get; set; }
        public int EmployeeCode { get; set; }
        public string EmployeeName { get; set; }
        public DateTime? SeparationDate { get; set; }
        public int? ResignationCode { get; set; }
        public string ResignationName { get; set; }
        public EmployeeDto EmployeesCodeNavigations { get; set; }
    }
}
