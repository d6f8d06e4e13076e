/*
 * Codes 1 and 2 tell a balance allowance from a money one.
 */
namespace DAL.Workflow
{
    public enum AllowanceType
    {
        Balance = 1,
        Money = 2
    }
}
