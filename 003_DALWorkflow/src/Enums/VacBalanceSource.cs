/*
 * Balance source codes: 1 for Car, 2 for Branch.
 */
namespace DAL.Workflow
{
    public enum VacBalanceSource
    {
        Car = 1,
        Branch = 2
    }
}
