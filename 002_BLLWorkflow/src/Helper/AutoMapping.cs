/*
 * Tells whether the current application language is Arabic, and reads it fresh on each access.
 */
using DAL.Workflow;

namespace BLL.Workflow.Helper
{
    public static class AutoMapping
    {
        public static bool IsArabic
        {
            get { return ApplicationContext.AppConfiguration.CurrentLanguage == Languages.Arabic; }
        }
    }
}
