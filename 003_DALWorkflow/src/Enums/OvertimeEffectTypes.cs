/*
 * Overtime effect codes: 1 for Day, 2 for Night.
 */
namespace DAL.Workflow
{
    public enum OvertimeEffectTypes
    {
        Day = 1,
        Night = 2
    }
}
