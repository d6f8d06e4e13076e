/*
 * Numbers the form AdmResQuotationsPage as 1, its only member.
 */
namespace DAL.Workflow
{
    public enum AppWfForms
    {
        AdmResQuotationsPage = 1
    }
}
