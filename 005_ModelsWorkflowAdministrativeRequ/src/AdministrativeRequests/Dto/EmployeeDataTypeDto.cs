/*
 * An employee data type entry whose ColumnName string holds a column name.
 */
namespace Models.Workflow.AdministrativeRequests.Dto
{
    public class EmployeeDataTypeDto
    {
        public int EmployeeDataTypeCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public string ColumnName { get; set; }
    }
}
