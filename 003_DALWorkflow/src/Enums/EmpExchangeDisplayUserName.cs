/*
 * One display choice code, EmployeeName, equal to 1.
 */
namespace DAL.Workflow
{
    public enum EmpExchangeDisplayUserName
    {
        EmployeeName = 1
    }
}
