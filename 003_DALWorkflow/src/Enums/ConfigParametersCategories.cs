/*
 * Has one category, VacaionRequests, numbered 1.
 */
namespace DAL.Workflow
{
    public enum ConfigParametersCategories
    {
        VacaionRequests = 1
    }
}
