/*
 * Records one employee-data change under a WfMasterRequest: the EmployeeDataTypeCode that changed,
 * with its old and new values both stored as strings.
 */
namespace DAL.Workflow.Entities.AdministrativeRequests
{
    public partial class ChangeEmployeeDataRequest
    {
        public int ChangeEmployeeDataCode { get; set; }
        public int MasterRequestCode { get; set; }
        public int EmployeeDataTypeCode { get; set; }
        public string OldValue { get; set; }
        public string NewValue { get; set; }

        public virtual WfMasterRequest MasterRequestCodeNavigation { get; set; }
    }
}
