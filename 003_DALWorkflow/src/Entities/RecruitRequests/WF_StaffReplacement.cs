/*
 * Names an employee to be replaced under a request, with an optional separation date and
 * resignation code.
 */
using System;

namespace DAL.Workflow.Entities.RecruitRequests
{
    public partial class WF_StaffReplacement
    {
        public int StaffReplacementCode { get; set; }
        /// <summary>
        /// This request code is a long, unlike the int request codes on the other entities.
        /// </summary>
        public long NewEmployeesRequestCode { get; set; }
        public int EmployeeCode { get; set; }
        public DateTime? SeparationDate { get; set; }
        public int? ResignationCode { get; set; }

        public virtual Employee EmployeesCodeNavigations { get; set; }
    }
}
