/*
 * Builds fixed lookup lists in memory, and each call returns a new list that the caller may
 * change. The card language, overtime basis and allowance lists carry codes with English and
 * Arabic names. The year and month lists follow the branch's IsHijri setting from
 * ApplicationContext, and MonthName picks either invariant English or Arabic Hijri month names.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DAL.Workflow;
using Models.Workflow.AdministrativeRequests.Dto;

namespace BLL.Workflow.Helper
{
    /// <summary>
    /// Fixed lookup lists that have no table: codes with English and Arabic names.
    /// </summary>
    public static class LookupResources
    {
        public static List<LookupItem> GetCardLanguage()
        {
            return new List<LookupItem>
            {
                new LookupItem { LookupCode = 1, LookupName = "Arabic", LookupNameAr = "عربي" },
                new LookupItem { LookupCode = 2, LookupName = "English", LookupNameAr = "إنجليزي" },
                new LookupItem { LookupCode = 3, LookupName = "Arabic and English", LookupNameAr = "عربي وإنجليزي" }
            };
        }

        /// <summary>
        /// Codes come from the OverTimeDependOn enum, so they follow its values rather than a fixed
        /// 1 to 3.
        /// </summary>
        public static List<LookupItem> GetOvertimeDependOnType()
        {
            return new List<LookupItem>
            {
                new LookupItem { LookupCode = (int)OverTimeDependOn.DependOnAttendance, LookupName = "Depend on attendance", LookupNameAr = "بناء علي الحضور والانصراف" },
                new LookupItem { LookupCode = (int)OverTimeDependOn.DependOnVacationTime, LookupName = "Depend on vacation time", LookupNameAr = "بناء علي وقت الاجازة" },
                new LookupItem { LookupCode = (int)OverTimeDependOn.DependOnMissionPermission, LookupName = "Depend on mission permission", LookupNameAr = "بناء علي تفويض المهمات" }
            };
        }

        /// <summary>
        /// How overtime or a worked day off is compensated: 1 paid, 2 rest time, 3 other.
        /// </summary>
        public static List<LookupItem> GetAllowanceType()
        {
            return new List<LookupItem>
            {
                new LookupItem { LookupCode = 1, LookupName = "Paid", LookupNameAr = "مدفوع" },
                new LookupItem { LookupCode = 2, LookupName = "Rest time", LookupNameAr = "وقت راحة" },
                new LookupItem { LookupCode = 3, LookupName = "Other", LookupNameAr = "أخرى" }
            };
        }

        /// <summary>
        /// Last, current and next year, in Hijri where the branch works in Hijri.
        /// </summary>
        public static List<YearDto> GetYears()
        {
            // Example: on a Gregorian branch in year Y, the list holds Y-1, Y and Y+1. A Hijri
            // branch uses today's Hijri year instead. Names use invariant digits.
            var today = DateTime.Today;
            int currentYear = ApplicationContext.AppConfiguration.IsHijri ? new HijriCalendar().GetYear(today) : today.Year;
            return Enumerable.Range(currentYear - 1, 3)
                .Select(y => new YearDto { LookupCode = y, LookupName = y.ToString(CultureInfo.InvariantCulture) })
                .ToList();
        }

        public static List<MonthDto> GetMonths()
        {
            // Codes run 1 to 12, as the month number in the branch's calendar.
            return Enumerable.Range(1, 12)
                .Select(m => new MonthDto { LookupCode = m, LookupName = MonthName(m) })
                .ToList();
        }

        /// <summary>
        /// Gives English invariant names on a Gregorian branch and Arabic Hijri names on a Hijri
        /// one.
        /// </summary>
        private static string MonthName(int month)
        {
            if (!ApplicationContext.AppConfiguration.IsHijri)
                return CultureInfo.InvariantCulture.DateTimeFormat.GetMonthName(month);
            var format = (DateTimeFormatInfo)new CultureInfo("ar-SA").DateTimeFormat.Clone();
            // The copied ar-SA format is given the Hijri calendar, so GetMonthName returns Hijri
            // month names for months 1 to 12.
            format.Calendar = new HijriCalendar();
            return format.GetMonthName(month);
        }
    }
}
