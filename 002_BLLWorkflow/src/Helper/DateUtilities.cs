using System;
using System.Globalization;
using System.Linq;

namespace BLL.Workflow.Helper
{
    /// <summary>
    /// Hijri dates are "yyyy/MM/dd" strings of the tabular Hijri calendar.
    /// </summary>
    public static class DateUtilities
    {
        private static readonly HijriCalendar _hijriCalendar = new HijriCalendar();

        /// <summary>
        /// The date moved by adjustDays and written in Hijri; dates outside the calendar's range
        /// (such as DateTime.MinValue) take its first or last supported day.
        /// </summary>
        public static string ConvertDateToHijri(DateTime date, int adjustDays = 0)
        {
            var hijriDate = ClampToCalendar(date, adjustDays);
            return string.Format("{0:0000}/{1:00}/{2:00}", _hijriCalendar.GetYear(hijriDate),
                _hijriCalendar.GetMonth(hijriDate), _hijriCalendar.GetDayOfMonth(hijriDate));
        }

        /// <summary>
        /// Sunday is 0 and Saturday 6.
        /// </summary>
        public static int GetDayOfWeek(DateTime date)
        {
            return (int)date.DayOfWeek;
        }

        /// <summary>
        /// The year and month in the calendar the branch works with: from the Hijri string when
        /// one is given, else from the date.
        /// </summary>
        public static void GetYearMonthFromDate(bool isHijri, DateTime date, string dateHijri, out int year, out int month)
        {
            if (!isHijri)
            {
                year = date.Year;
                month = date.Month;
                return;
            }
            if (string.IsNullOrWhiteSpace(dateHijri))
                dateHijri = ConvertDateToHijri(date);
            var parts = dateHijri.Split('/', '-');
            // Both "yyyy/MM/dd" and "dd/MM/yyyy" are read: the year is the four-digit part.
            var yearPart = parts.FirstOrDefault(p => p.Trim().Length == 4) ?? parts[0];
            year = int.Parse(yearPart.Trim(), CultureInfo.InvariantCulture);
            month = int.Parse(parts[1].Trim(), CultureInfo.InvariantCulture);
        }

        private static DateTime ClampToCalendar(DateTime date, int adjustDays)
        {
            var min = _hijriCalendar.MinSupportedDateTime;
            var max = _hijriCalendar.MaxSupportedDateTime;
            if (date < min.AddDays(Math.Max(-adjustDays, 0)))
                return min;
            if (date > max.AddDays(Math.Min(-adjustDays, 0)))
                return max;
            return date.AddDays(adjustDays);
        }
    }
}
