/*
 * Lookups the workflow uses for tracks, request dates, vacation types, closing periods, holidays
 * and vacation balances. A track comes from the employee's own track rows, the per-code
 * other-track rows, an over-budget track or a track bound to the employee's level, and the Check
 * methods combine these to accept or refuse a chosen track. Vacation balances come from the
 * VacationDue row of the request's year: the closing period decides which month is read, through
 * ByMonth and the per-month properties declared for VacationDue. Some queries go through the EF
 * context, others through raw SQL via Query.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.BasicData;
using DALTATO.ExtensionMethods;
using Microsoft.EntityFrameworkCore;

namespace DAL.Workflow.Repositories
{
    public partial class WfCommonRepo
    {
        /// <summary>
        /// Shared by GetEmployeeTrack and GetEmployeeTrackOverLoadBudget; Track is included so
        /// callers can filter on its IsOverloadBudget flag.
        /// </summary>
        private IQueryable<WfEmployeeTrack> EmployeeTracks(int employeeId, int requestTypeId)
        {
            return _context.Set<WfEmployeeTrack>().Include(p => p.Track).Where(p => p.EmployeeCode == employeeId && p.RequestTypeId == requestTypeId);
        }

        /// <summary>The employee's track for the type; without one, a row whose TrackId is null.</summary>
        public WfEmployeeTrack GetEmployeeTrack(int employeeId, int requestTypeId)
        {
            // Ordering by EmployeeTrackId makes the oldest row win when an employee has several
            // tracks of one type; the fallback row is only built, not added to the context.
            return EmployeeTracks(employeeId, requestTypeId).OrderBy(p => p.EmployeeTrackId).FirstOrDefault()
                ?? new WfEmployeeTrack { EmployeeCode = employeeId, RequestTypeId = requestTypeId };
        }

        public int GetEmployeeTrackCode(int employeeId, int requestTypeId)
        {
            // 0 stands for "no track", both when no row exists and when the row's TrackId is null.
            return GetEmployeeTrack(employeeId, requestTypeId).TrackId ?? 0;
        }

        /// <summary>The track of the type set for the employee's level, 0 when there is none.</summary>
        public int GetEmployeeTrackCodeByLevels(int employeeId, int requestTypeId, bool isOverloadBudget = false)
        {
            // An unknown employee yields the default level, which is then matched like any other
            // level.
            var level = _context.Employees.Where(p => p.EmployeeCode == employeeId).Select(p => p.LevelCode).FirstOrDefault();
            // No OrderBy, so with several matching tracks the database picks which comes first;
            // none gives 0.
            return _context.Set<WfTrack>()
                .Where(p => p.RequestTypeId == requestTypeId && p.IsOverloadBudget == isOverloadBudget && p.WfTrackLevels.Any(l => l.LevelCode == level))
                .Select(p => p.TrackId).FirstOrDefault();
        }

        /// <summary>The employee's over-budget track of the type, else the type's over-budget track.</summary>
        public int GetEmployeeTrackOverLoadBudget(int employeeId, int requestTypeId)
        {
            // TrackId is nullable here, so no matching row and a row without a track both give
            // null and fall through to the type-wide over-budget track, or 0 when there is none.
            var trackId = EmployeeTracks(employeeId, requestTypeId).Where(p => p.Track.IsOverloadBudget).Select(p => p.TrackId).FirstOrDefault();
            return trackId ?? _context.Set<WfTrack>().Where(p => p.RequestTypeId == requestTypeId && p.IsOverloadBudget).Select(p => p.TrackId).FirstOrDefault();
        }

        /// <summary>Whether the track is set for the employee and request type.</summary>
        public bool CheckEmployeeTrack(int employeeId, int requestTypeId, int trackId)
        {
            // A match in either table counts; the other-track table is checked whatever its
            // OtherCode.
            return _context.Set<WfEmployeeTrack>().Any(p => p.EmployeeCode == employeeId && p.RequestTypeId == requestTypeId && p.TrackId == trackId)
                || _context.Set<WfOtherEmployeeTrack>().Any(p => p.EmployeeCode == employeeId && p.RequestTypeId == requestTypeId && p.TrackId == trackId);
        }

        /// <summary>
        /// The track must be of the request type and be the employee's own track, an over-budget
        /// track, or a track set for the employee's level.
        /// </summary>
        public bool CheckIsValidTrack(int employeeId, int requestTypeId, int trackId)
        {
            // Filtering on the request type makes a track of another type fail at once; levels are
            // loaded for the last check.
            var track = _context.Set<WfTrack>().Include(p => p.WfTrackLevels).FirstOrDefault(p => p.TrackId == trackId && p.RequestTypeId == requestTypeId);
            if (track == null)
                return false;
            // An over-budget track passes for any employee filing this type.
            if (track.IsOverloadBudget || CheckEmployeeTrack(employeeId, requestTypeId, trackId))
                return true;
            var level = _context.Employees.Where(p => p.EmployeeCode == employeeId).Select(p => p.LevelCode).FirstOrDefault();
            return track.WfTrackLevels.Any(p => p.LevelCode == level);
        }

        public int? GetOtherEmployeeTrack(int employeeId, int requestTypeId, int otherCode)
        {
            // Null when no row matches, or when the matching row has no track.
            return _context.Set<WfOtherEmployeeTrack>().Where(p => p.EmployeeCode == employeeId && p.RequestTypeId == requestTypeId && p.OtherCode == otherCode)
                .Select(p => p.TrackId).FirstOrDefault();
        }

        public WfOtherEmployeeTrack GetVacationEmployeeTrack(int employeeId, int requestTypeId, byte? vacationCode)
        {
            // A null vacationCode drops the code filter, so the employee's first other-track row
            // of the type is returned, whatever its code.
            return _context.Set<WfOtherEmployeeTrack>().Include(p => p.Track)
                .Where(p => p.EmployeeCode == employeeId && p.RequestTypeId == requestTypeId && (vacationCode == null || p.OtherCode == vacationCode))
                .OrderBy(p => p.OtherEmployeeTrackId).FirstOrDefault();
        }

        public int GetVacationEmployeeTrackCode(int employeeId, int requestTypeId, byte? vacationCode)
        {
            return GetVacationEmployeeTrack(employeeId, requestTypeId, vacationCode)?.TrackId ?? 0;
        }

        /// <summary>
        /// The request date may lie at most SubmitBeforRequestDate days before the day it is added
        /// and at most SubmitAfterRequestDate days after it; the vacation overload also applies the
        /// type's MustRequestBeforeDays.
        /// </summary>
        public bool RequestDateIsValid(DateTime requestDate, DateTime dateAdded, int requestTypeId)
        {
            // An unknown request type sets no limit.
            var requestType = GetRequestType(requestTypeId);
            if (requestType == null)
                return true;
            // With SubmitBeforRequestDate 3 and a request date of day 1, adding on day 4 passes
            // (day 1 + 3 is not before day 4) and adding on day 5 fails; a null or zero limit
            // skips the check.
            if (requestType.SubmitBeforRequestDate > 0 && requestDate.AddDays(requestType.SubmitBeforRequestDate.Value) < dateAdded)
                return false;
            // With SubmitAfterRequestDate 10 and the request added on day 1, a request date of day
            // 11 passes and day 12 fails.
            return !(requestType.SubmitAfterRequestDate > 0 && dateAdded.AddDays(requestType.SubmitAfterRequestDate.Value) < requestDate);
        }

        public bool RequestDateIsValid(DateTime requestDate, DateTime dateAdded, int requestTypeId, int vacationTypeId)
        {
            var vacationType = GetVacationTypeInfo(vacationTypeId);
            // Whole DateTimes are subtracted, so the time of day counts: added at noon on day 1
            // with a request date of day 6 at midnight gives 4.5 days, refused under
            // MustRequestBeforeDays 5. An unknown vacation type skips this check.
            if (vacationType?.MustRequestBeforeDays > 0 && (requestDate - dateAdded).TotalDays < vacationType.MustRequestBeforeDays)
                return false;
            return RequestDateIsValid(requestDate, dateAdded, requestTypeId);
        }

        /// <summary>
        /// The transaction period of month srchPeriod of this year: from day WFStartPeriodTransaction
        /// of the month before to the day before it in srchPeriod (the calendar month when that day is 1).
        /// </summary>
        public DateTime DtBeginDate(out DateTime dtEndDate, int srchPeriod)
        {
            // The setting is read by a scalar SQL query; a null result means a start day of 1, and
            // a value that is not a number makes Convert.ToInt32 throw.
            int startDay = Convert.ToInt32(_context.GetSqlQueryScalar(string.Format(ConfigParametersKeys.QueryGetConfigParameterValueByKey, ConfigParametersKeys.WFStartPeriodTransaction)) ?? 1);
            // The year is always the current one; a srchPeriod outside 1..12 makes the DateTime
            // constructor throw.
            var monthStart = new DateTime(DateTime.Today.Year, srchPeriod, 1);
            // With start day 21 and srchPeriod 3, the begin is day 21 of month 2 and the end day
            // 20 of month 3; with start day 1, the period is month 3 from its first to its last
            // day.
            var beginDate = startDay <= 1 ? monthStart : monthStart.AddMonths(-1).AddDays(startDay - 1);
            dtEndDate = beginDate.AddMonths(1).AddDays(-1);
            return beginDate;
        }

        public VacationType GetVacationTypeById(byte id)
        {
            return _context.Set<VacationType>().FirstOrDefault(p => p.VacationCode == id);
        }

        public VacationType GetVacationTypeInfo(int id)
        {
            return _context.Set<VacationType>().FirstOrDefault(p => p.VacationCode == id);
        }

        public List<byte> GetVacationTypeCodsByVacationCollectCode(byte vacationCollectCode)
        {
            // A code with no types gives an empty list.
            return _context.Set<VacationType>().Where(p => p.VacationCollectCode == vacationCollectCode).Select(p => p.VacationCode).ToList();
        }

        public List<VacationType> GetVacationTypesByIdz(List<byte> idZ)
        {
            return _context.Set<VacationType>().Where(p => idZ.Contains(p.VacationCode)).ToList();
        }

        public byte GetVacationCollectCode(byte id)
        {
            // 0 when the vacation code is unknown.
            return _context.Set<VacationType>().Where(p => p.VacationCode == id).Select(p => p.VacationCollectCode).FirstOrDefault();
        }

        /// <summary>The vacation types whose balance time permissions draw on.</summary>
        public List<VacationType> GetVacationTypesByTime()
        {
            // Time permission types point at a collect code through VacationAffectionCode, cast to
            // byte to compare with VacationCollectCode. This query is not run on its own; EF folds
            // it into the query below as a subquery.
            var codes = _context.Set<TimePermissionsType>().Where(p => p.VacationAffectionCode > 0).Select(p => (byte)p.VacationAffectionCode.Value);
            return _context.Set<VacationType>().Where(p => codes.Contains(p.VacationCollectCode)).ToList();
        }

        public int GetClosingYear()
        {
            // MAX over no rows is NULL, so with no closing period the current year is used.
            return Query<int?>("SELECT MAX(ClosingYear) FROM ClosingPeriod", null).FirstOrDefault() ?? DateTime.Today.Year;
        }

        /// <summary>The last closed month of the year, 0 when none is closed yet.</summary>
        public int GetClosingMonth(int closingYear)
        {
            return Query<int?>("SELECT MAX(ClosingMonth) FROM ClosingPeriod WHERE ClosingYear = @Year", new { Year = closingYear }).FirstOrDefault() ?? 0;
        }

        public List<DateTime> GetHolidaysForVacation(DateTime fromDate, DateTime toDate)
        {
            // The upper bound is the day after toDate with a strict <, so all of toDate counts
            // whatever time is stored; .Date drops any time from the results.
            return Query<DateTime>("SELECT HolidayDate FROM Holidays WHERE HolidayDate >= @From AND HolidayDate < @To",
                new { From = fromDate.Date, To = toDate.Date.AddDays(1) }).Select(p => p.Date).ToList();
        }

        /// <summary>The number of holidays in the month of vacationToDate.</summary>
        public double GetHolidayByMonth(DateTime vacationToDate)
        {
            // A date in the middle of month 5 gives the range from its first to its last day, and
            // the holidays in it are counted.
            var monthStart = new DateTime(vacationToDate.Year, vacationToDate.Month, 1);
            return GetHolidaysForVacation(monthStart, monthStart.AddMonths(1).AddDays(-1)).Count;
        }

        /// <summary>The employee's weekly days off as day-of-week numbers.</summary>
        public List<int> GetDayoffForEmp(int employeeId)
        {
            return Query<int>("SELECT DayOfWeek FROM EmployeeDayOff WHERE EmployeeCode = @EmployeeCode", new { EmployeeCode = employeeId });
        }

        public VacationDue GetEmployeeVacationDue(int year, int employeeCode)
        {
            return _context.Set<VacationDue>().FirstOrDefault(p => p.Year == year && p.EmployeeCode == employeeCode);
        }

        /// <summary>Reads the monthly column name + month (1..12) of a tracked VacationDue.</summary>
        private double ByMonth(VacationDue vacationDue, string name, int month)
        {
            // A missing row or a month outside 1..12 reads as 0 instead of throwing.
            if (vacationDue == null || month < 1 || month > 12)
                return 0;
            // The entry's current value is read, so unsaved changes on the tracked row count; a
            // null column reads as 0. The name must be one declared in VacationDueConfig.
            return _context.Entry(vacationDue).Property<double?>(name + month).CurrentValue ?? 0;
        }

        /// <summary>
        /// One wrapper per column family, each passing its family name to ByMonth.
        /// </summary>
        public double GetAnnualBalanceByMonth(int month, VacationDue vacationDue) => ByMonth(vacationDue, "AnnualBalance", month);

        public double GetAnnualByMonth(int month, VacationDue vacationDue) => ByMonth(vacationDue, "Annual", month);

        public double GetConsumeAnnualByMonth(int month, VacationDue vacationDue) => ByMonth(vacationDue, "ConsumeAnnual", month);

        public double GetDiscountAnnualByMonth(int month, VacationDue vacationDue) => ByMonth(vacationDue, "DiscountAnnual", month);

        public double GetDayoffBalanceByMonth(int month, VacationDue vacationDue) => ByMonth(vacationDue, "DayoffBalance", month);

        public double GetDayoffByMonth(int month, VacationDue vacationDue) => ByMonth(vacationDue, "Dayoff", month);

        public double GetConsumeDayoffByMonth(int month, VacationDue vacationDue) => ByMonth(vacationDue, "ConsumeDayoff", month);

        public double GetDiscountDayoffByMonth(int month, VacationDue vacationDue) => ByMonth(vacationDue, "DiscountDayoff", month);

        public double GetHolidayBalanceByMonth(int month, VacationDue vacationDue) => ByMonth(vacationDue, "HolidayBalance", month);

        public double GetFourthBalanceByMonth(int month, VacationDue vacationDue) => ByMonth(vacationDue, "FourthBalance", month);

        public double GetFourthByMonth(int month, VacationDue vacationDue) => ByMonth(vacationDue, "Fourth", month);

        public double GetConsumeFourthByMonth(int month, VacationDue vacationDue) => ByMonth(vacationDue, "ConsumeFourth", month);

        public double GetDiscountFourthByMonth(int month, VacationDue vacationDue) => ByMonth(vacationDue, "DiscountFourth", month);

        /// <summary>
        /// The balance of one vacation collect code at the last closed month of the request's
        /// year (the year's opening balance when none is closed).
        /// </summary>
        public double GetEmployeeVacationBalanceSeperated(int employeeCode, DateTime requestDate, string requestDateHijri, int vacationType)
        {
            // The balance is read from the row of the request's own year; no row gives 0.
            var vacationDue = GetEmployeeVacationDue(requestDate.Year, employeeCode);
            if (vacationDue == null)
                return 0;
            int closingYear = GetClosingYear();
            // A request year before the last closing year reads month 12, the closing year reads
            // its last closed month (0 when none), and a later year reads 0, meaning the opening
            // balance.
            int month = requestDate.Year < closingYear ? 12 : requestDate.Year == closingYear ? GetClosingMonth(closingYear) : 0;
            switch (vacationType)
            {
                case (int)VacationCollectCode.Annuals:
                    // Month 0 reads the opening fields on the row, one per collect code, instead
                    // of a monthly column.
                    return month == 0 ? vacationDue.Open_Balanc.GetValueOrDefault() : GetAnnualBalanceByMonth(month, vacationDue);
                case (int)VacationCollectCode.DaysOff:
                    return month == 0 ? vacationDue.PYB2.GetValueOrDefault() : GetDayoffBalanceByMonth(month, vacationDue);
                case (int)VacationCollectCode.Holidays:
                    return month == 0 ? vacationDue.PYB3.GetValueOrDefault() : GetHolidayBalanceByMonth(month, vacationDue);
                case (int)VacationCollectCode.Other:
                    return month == 0 ? vacationDue.PYB4.GetValueOrDefault() : GetFourthBalanceByMonth(month, vacationDue);
                default:
                    // Any other collect code gives 0.
                    return 0;
            }
        }
    }
}
