/*
 * Employee record: integer EmployeeCode, names and email, string codes for section, department,
 * division, position and cost center, and optional contract, nationality, status, hiring, salary,
 * location and gender data. It also holds an optional EmployeesExtend, the Section reference and
 * the employee's SecurityUser set.
 */
using System;
using System.Collections.Generic;

namespace DAL.Workflow.Entities
{
    public partial class Employee
    {
        /// <summary>
        /// Starts SecurityUsers empty, so users can be attached to a new employee without a null
        /// check.
        /// </summary>
        public Employee()
        {
            SecurityUsers = new HashSet<SecurityUser>();
        }

        public int EmployeeCode { get; set; }
        public string Name { get; set; }
        public string ArabicName { get; set; }
        public string Email { get; set; }
        public byte? LevelCode { get; set; }
        public byte? GeneralTypeCode { get; set; }
        public string SectionCode { get; set; }
        /// <summary>
        /// SectionCode, DepartmentCode and DivisionCode are stored separately. Only SectionCode has
        /// a reference property, and nothing here checks that the three codes agree.
        /// </summary>
        public string DepartmentCode { get; set; }
        public string DivisionCode { get; set; }
        public string PositionCode { get; set; }
        public int? ContractCode { get; set; }
        public int? NationalityCode { get; set; }
        public int? HRStatusCode { get; set; }
        public DateTime? HiringDate { get; set; }
        public string HiringDateHijri { get; set; }
        public DateTime? ContractExpireDate { get; set; }
        public double? TotalSalary { get; set; }
        public bool? OutofattendanceMachine { get; set; }
        public byte? VacationCalcCode { get; set; }
        public byte? LocationCode { get; set; }
        public bool? Gender { get; set; }
        public int? FoundationCode { get; set; }
        public string CostCenter { get; set; }

        public virtual EmployeesExtend EmployeesExtend { get; set; }
        public virtual Section SectionCodeNavigation { get; set; }
        public virtual ICollection<SecurityUser> SecurityUsers { get; set; }
    }
}
