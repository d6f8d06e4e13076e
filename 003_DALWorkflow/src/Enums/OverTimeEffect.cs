/*
 * Overtime effect codes: 1 for Paid, 2 for TiredTime.
 */
namespace DAL.Workflow
{
    public enum OverTimeEffect
    {
        Paid = 1,
        TiredTime = 2
    }
}
