/*
 * Holds one employee's codes and names, all as settable properties; every organisation unit code
 * is a string, while EmployeeCode is an int.
 */
namespace DAL.Workflow.Models
{
    /// <summary>
    /// An employee with the names of his organisation units in both languages.
    /// </summary>
    public class EmployeeInfo
    {
        public int EmployeeCode { get; set; }
        /// <summary>
        /// Name sits beside Arabic_Name and English_Name, and nothing in this class links the
        /// three.
        /// </summary>
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public string English_Name { get; set; }
        /// <summary>
        /// Division carries one name, while department, section and position each also carry an Ar
        /// name.
        /// </summary>
        public string DivisionCode { get; set; }
        public string DivisionName { get; set; }
        public string DepartmentCode { get; set; }
        public string DepartmentName { get; set; }
        public string DepartmentNameAr { get; set; }
        public string SectionCode { get; set; }
        public string SectionName { get; set; }
        public string SectionNameAr { get; set; }
        public string PositionCode { get; set; }
        public string PositionName { get; set; }
        public string PositionNameAr { get; set; }
        /// <summary>
        /// LevelCode and LocationCode are nullable bytes, so they hold 0 to 255 or null.
        /// </summary>
        public byte? LevelCode { get; set; }
        public string LevelName { get; set; }
        public byte? LocationCode { get; set; }
        public string LocationName { get; set; }
        public string FoundationName { get; set; }
        public string CostCenter { get; set; }
        public string CostCenterName { get; set; }
    }
}
