/*
 * Employee category codes 1 to 5, each unique and in declaration order.
 */
namespace DAL.Workflow
{
    public enum EmployeeType
    {
        Production = 1,
        DirectAndFirstLine = 2,
        InDirectSalariedEmployee = 3,
        SecurityInternalAgencies = 4,
        Manager = 5
    }
}
