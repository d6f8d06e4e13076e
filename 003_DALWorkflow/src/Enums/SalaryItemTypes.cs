/*
 * Salary item codes 1 to 3: total, standard net and monthly.
 */
namespace DAL.Workflow
{
    public enum SalaryItemTypes
    {
        TotalSalary = 1,
        StandardNetSalary = 2,
        MonthlySalary = 3
    }
}
