/*
 * Lookup row for an employee data type, storing a ColumnName string beside its Name and
 * Arabic_Name.
 */
namespace DAL.Workflow.Entities.AdministrativeRequests
{
    public partial class EmployeeDataType
    {
        public int EmployeeDataTypeCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public string ColumnName { get; set; }
    }
}
