/*
 * Request type codes that carry the same numbers 49, 20 and 41 as SysRequestTypes entries.
 */
namespace DAL.Workflow
{
    public enum WFRequestTypes
    {
        forHousingEmployee = 49,
        forIntroductionLetter = 20,
        طلب_صرف_مالي = 41
    }
}
