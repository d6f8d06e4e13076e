/*
 * Replacement codes: 0 for normal approval, 2 for step approval, with no member at 1.
 */
namespace DAL.Workflow
{
    public enum UserReplacesTypes
    {
        NormalApproval = 0,
        StepApproval = 2
    }
}
