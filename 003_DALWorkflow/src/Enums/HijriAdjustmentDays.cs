/*
 * The only member is at 0, so default(HijriAdjustmentDays) equals NumberOfDaysToAddAndSubtract.
 */
namespace DAL.Workflow
{
    public enum HijriAdjustmentDays
    {
        NumberOfDaysToAddAndSubtract = 0
    }
}
