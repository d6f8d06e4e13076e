/*
 * One screen code, BypassValidateRequestDate, with the value 1.
 */
namespace DAL.Workflow
{
    public enum ScreenCode
    {
        BypassValidateRequestDate = 1
    }
}
