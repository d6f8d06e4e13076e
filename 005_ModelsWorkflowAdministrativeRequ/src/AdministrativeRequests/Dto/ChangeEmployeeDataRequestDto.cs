/*
 * A request to change one data field of an employee, holding both the old value and the new value
 * as strings.
 */
namespace Models.Workflow.AdministrativeRequests.Dto
{
    public class ChangeEmployeeDataRequestDto
    {
        public int ChangeEmployeeDataCode { get; set; }
        public int MasterRequestCode { get; set; }
        /// <summary>
        /// This code picks the field; EmployeeDataTypeDto lists these types.
        /// </summary>
        public int EmployeeDataTypeCode { get; set; }
        public string OldValue { get; set; }
        public string NewValue { get; set; }
        public WfMasterRequestDto MasterRequestCodeNavigation { get; set; }
    }
}
