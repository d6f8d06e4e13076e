/*
 * Has one category, Vacation, also numbered 1.
 */
namespace DAL.Workflow
{
    public enum ConfigParametersCategory
    {
        Vacation = 1
    }
}
