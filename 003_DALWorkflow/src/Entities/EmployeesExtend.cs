/*
 * Extra employee data identified by EmployeeExtendCode: optional StandardNet, residence expiry as
 * a Gregorian date and a Hijri string, the residence number, and a reference back to Employee.
 */
using System;

namespace DAL.Workflow.Entities
{
    public partial class EmployeesExtend
    {
        public int EmployeeExtendCode { get; set; }
        public double? StandardNet { get; set; }
        public DateTime? ResidenceExpireDate { get; set; }
        public string ResidenceExpireDateHijri { get; set; }
        public string ResidenceNumber { get; set; }

        public virtual Employee EmployeeExtendCodeNavigation { get; set; }
    }
}
