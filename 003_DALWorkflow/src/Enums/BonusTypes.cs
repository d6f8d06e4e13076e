/*
 * Codes 1 and 2 name a fixed bonus and one that can be less.
 */
namespace DAL.Workflow
{
    public enum BonusTypes
    {
        Fixed = 1,
        CanBeLessOfThis = 2
    }
}
