/*
 * Reads overtime types from the workflow context and prices overtime time ranges against them.
 * Codes 8, 9 and 10 are used as time bands, each with inclusive FromTime and ToTime bounds and a
 * pay Factor. Code 11 is a record whose Factor several methods overwrite in place with a
 * minute-weighted blended rate. GetTimeMorning splits a range into band 8 minutes and combined
 * band 9 and band 10 minutes, and both OpenLaw variants build on that split, while
 * GetOvertimeTypeOpenLaw does its own split. The context is set at construction and disposed with
 * the repository.
 */
using DALTATO.ArchitectureBase.IRepositories;
using DAL.Workflow.ApplicationContext;
using DAL.Workflow.Entities.BasicData;
using DAL.Workflow.IRepositories.BasicData;
using DALTATO.Dapper;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DAL.Workflow.Repositories.BasicData
{
    public class OverTimeTypeRepo : IOverTimeTypeRepo
    {
        /// <summary>
        /// The repository owns this context: Dispose disposes it and sets it to null, after which
        /// every query method would hit a null reference.
        /// </summary>
        private WorkflowContext _context;

        public OverTimeTypeRepo(WorkflowContext context)
        {
            _context = context;
        }

      #region Dispose
        /// <summary>
        /// Releases the owned context and suppresses finalization, and a second call does nothing.
        /// </summary>
        public void Dispose()
        {
           
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the disposing path releases the context, and the null check makes repeated calls
        /// harmless.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposing)
                return;

            if (_context == null)
                return;

            _context.Dispose();
            _context = null;
        }
        #endregion
        #region IOverTimeType

        /// <summary>
        /// Only adds the entity to the context's OvertimeTypes set, and nothing here saves it.
        /// </summary>
        public void Add(OvertimeType entity)
        {
            _context.OvertimeTypes.Add(entity);
        }
        public  IEnumerable<OvertimeType> GetAll()
        {
            // ToList materializes the whole set at once, so the caller gets a complete in-memory
            // list.
            return _context.OvertimeTypes.ToList();
        }

        public OvertimeType GetById(int id)
        {
            // Matches on OvertimeTypeCode and returns null when no type has that code.
            return _context.OvertimeTypes.FirstOrDefault(p => p.OvertimeTypeCode == id);
        }

        public void Edit(OvertimeType entity)
        {
            throw new NotImplementedException();
        }

        public void Remove(OvertimeType entity)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Splits the range into band 8 minutes (the return value) and band 9 plus band 10 minutes
        /// (timeEvening), each null when the range touches none of those bands. A null timeFrom or
        /// timeTo matches no band, because lifted comparisons against null are false. When a
        /// morning part and an evening part both exist, it also writes the blended factor onto the
        /// code 11 type.
        /// </summary>
        public TimeSpan? GetTimeMorning(TimeSpan? timeFrom, TimeSpan? timeTo, out TimeSpan? timeEvening)
        {

            var inMorningBand = false;
          OvertimeType morningBand;
            // The extra minute makes some band 9 spans count both end minutes.
            var oneMinute = new TimeSpan(0, 1, 0);
            var inEveningBand = false;
            var inLateEveningBand = false;
            TimeSpan? morningTime = null;
            TimeSpan? lateEveningTime = null;
            timeEvening = null;
            var lateEveningPay = 0.0;
            var morningPay = 0.0;
            var eveningPay = 0.0;
            var overTimeType8 = _context.OvertimeTypes.FirstOrDefault(p => p.OvertimeTypeCode == 8);
            
            // A timeFrom inside band 8 takes priority over timeTo. For example, with band 8 at
            // 05:00–07:30 and timeFrom at 06:00, the morning span is 90 minutes and timeFrom moves
            // to 07:31, so the evening checks below start after the morning band.
            if (overTimeType8 != null && overTimeType8.FromTime <= timeFrom && overTimeType8.ToTime >= timeFrom)
            {
                morningBand = overTimeType8;
                inMorningBand = true;
                morningTime = new TimeSpan?(morningBand.ToTime.Value - timeFrom.Value);
                morningPay = morningTime.Value.TotalMinutes * morningBand.Factor;
                timeFrom = morningBand.ToTime.Value + oneMinute;
            }
            else if (overTimeType8 != null && overTimeType8.FromTime <= timeTo && overTimeType8.ToTime >= timeTo)
            {
                // The range ends inside band 8, so the morning span runs from the band start to
                // timeTo, and timeFrom is left unchanged.
                morningBand = overTimeType8;
                inMorningBand = true;
                morningTime = new TimeSpan?(timeTo.Value - morningBand.FromTime.Value);
                morningPay = morningTime.Value.TotalMinutes * morningBand.Factor;
            }

            var overTimeType9 = _context.OvertimeTypes.FirstOrDefault(p => p.OvertimeTypeCode == 9);
            var overTimeType10 = _context.OvertimeTypes.FirstOrDefault(p => p.OvertimeTypeCode == 10);

            // A timeTo inside band 9 is checked first, and the added minute counts the end minute
            // itself. With band 9 starting at 17:00 and timeTo at 17:59, the span is 60 minutes,
            // not 59.
            if (overTimeType9 != null && overTimeType9.FromTime <= timeTo && overTimeType9.ToTime >= timeTo)
            {
                inEveningBand = true;
                timeEvening = timeTo.Value.Add(oneMinute) - overTimeType9.FromTime;
                eveningPay = timeEvening.Value.TotalMinutes * overTimeType9.Factor;
            
            }
            else if (overTimeType9 != null && overTimeType9.FromTime <= timeFrom && overTimeType9.ToTime >= timeFrom)
            {
                // The range starts in band 9, so it counts through the band's last minute and then
                // moves timeFrom to the start of band 10, so the late-evening checks measure from
                // there.
                inEveningBand = true;
                timeEvening = overTimeType9.ToTime.Value.Add(oneMinute) - timeFrom;
                eveningPay = timeEvening.Value.TotalMinutes * overTimeType9.Factor;
                timeFrom = overTimeType10.FromTime;
            }
            
            // Band 10 spans are measured without the extra minute, unlike band 9.
            if (overTimeType10 != null && overTimeType10.FromTime <= timeTo && overTimeType10.ToTime >= timeTo)
            {
                inLateEveningBand = true;
                lateEveningTime = timeTo - overTimeType10.FromTime;
                lateEveningPay = lateEveningTime.Value.TotalMinutes * overTimeType10.Factor;
            
            }
            else if (overTimeType10 != null && overTimeType10.FromTime <= timeFrom && overTimeType10.ToTime >= timeFrom)
            {
                inLateEveningBand = true;
                lateEveningTime = overTimeType10.ToTime - timeFrom;
                lateEveningPay = lateEveningTime.Value.TotalMinutes * overTimeType10.Factor;
            }

            // Late-evening minutes are folded into timeEvening, so the caller sees band 9 and band
            // 10 as one evening span.
            if (lateEveningTime.HasValue)
            {
                if (!timeEvening.HasValue)
                {
                    timeEvening = lateEveningTime;
                }
                else
                {
                    timeEvening = timeEvening + lateEveningTime;
                }
            }

            // The blended factor is total pay divided by total minutes. For example, 60 morning
            // minutes at 1.5 and 30 evening minutes at 2.0 give 150 / 90 ≈ 1.67. Zero total
            // minutes would give NaN or infinity from the double division.
            if (inMorningBand && (inEveningBand || inLateEveningBand))
            {

                var totalPay = lateEveningPay + eveningPay + morningPay;
                TimeSpan? TotalTime = timeEvening + morningTime;
                var blendedFactor = totalPay / TotalTime.Value.TotalMinutes;
               
              // The code 11 row's Factor is changed in place, and nothing is written if that row
              // is missing.
              var blendedType = _context.OvertimeTypes.FirstOrDefault(p => p.OvertimeTypeCode == 11);
                if (blendedType != null)
                {
                    blendedType.Factor = blendedFactor;
                }
           
            }

            // Returns null when the range touches neither end of band 8.
            return morningTime;
        }

        /// <summary>
        /// Returns true only when both timeFrom and timeTo lie inside band 8, inclusive, and false
        /// if band 8 is missing or either time is null.
        /// </summary>
        public bool CheckFromAndToTimeMorning(TimeSpan? timeFrom, TimeSpan? timeTo)
        {
            Boolean Check_Result = false;
            Boolean check2 = false;
            var overTimeType8 = _context.OvertimeTypes.FirstOrDefault(p => p.OvertimeTypeCode == 8);
            if (overTimeType8!=null && overTimeType8.FromTime <= timeFrom && overTimeType8.ToTime >= timeFrom)
            {
                Check_Result = true;
            }
             if(overTimeType8!=null && overTimeType8.FromTime <= timeTo && overTimeType8.ToTime >= timeTo)
            {
                check2 = true;
            }
            if(Check_Result && check2)
            {
                return true;
            }
                
            return false;
        }
        /// <summary>
        /// hàm Check ngoài giờ chiều 1 2
        /// </summary>
        /// <param name="timeFrom"></param>
        /// <param name="timeTo"></param>
        /// <param name="fromEvening2TOEvening1">ngoài giờ chiều 2 đến ngoài giờ chiều 1</param>
        /// <returns></returns>
        public bool CheckFromAndToTimeEvening(TimeSpan? timeFrom, TimeSpan? timeTo, out bool fromEvening2TOEvening1)
        {
            Boolean Check_Result = false;
            Boolean check2 = false;
            Boolean check3 = false;
            Boolean checkE2E1 = false;
            fromEvening2TOEvening1 = false;
            var overTimeType9 = _context.OvertimeTypes.FirstOrDefault(p => p.OvertimeTypeCode == 9);
            var overTimeType10 = _context.OvertimeTypes.FirstOrDefault(p => p.OvertimeTypeCode == 10);
            // timeFrom may start in band 9 or, failing that, in band 10, and checkE2E1 records
            // only a band 10 start. If bands 9 and 10 overlap, band 9 takes priority.
            if (overTimeType9 != null && overTimeType9.FromTime <= timeFrom && overTimeType9.ToTime >= timeFrom)
            {
                Check_Result = true;
            }
            else if (overTimeType10 != null && overTimeType10.FromTime <= timeFrom && overTimeType10.ToTime >= timeFrom)
            {
                Check_Result = true;
                checkE2E1 = true;
            }
            // Works the same way for timeTo, except that check3 marks an end in band 9.
            if (overTimeType9 != null && overTimeType9.FromTime <= timeTo && overTimeType9.ToTime >= timeTo)
            {
                check2 = true;
                check3 = true;
            }
            else if (overTimeType10 != null && overTimeType10.FromTime <= timeTo && overTimeType10.ToTime >= timeTo)
            {
                check2 = true;
            }

            // The out flag is set only for a range that starts in band 10 and ends in band 9, and
            // such a range always also makes the method return true.
            if (checkE2E1 && check3) // ngoài giờ chiều 2 đến ngoài giờ chiều 1
            {
                fromEvening2TOEvening1 = true;
            }
            // Returns true when both ends fall in band 9 or band 10, in any combination.
            if (Check_Result && check2)
            {
                return true;
            }

            return false;
        }

        public OvertimeType GetOvertimeTypeByHour(TimeSpan? timeFrom, TimeSpan? timeTo)
        {
            // Picks the first overtime type of any code whose inclusive range contains timeFrom.
            // It returns null when none matches, and when ranges overlap the result depends on the
            // set's order.
            OvertimeType result = _context.OvertimeTypes.FirstOrDefault(p => p.FromTime <= timeFrom && p.ToTime >= timeFrom);

            return result;
        }


        /// <summary>
        /// Measures from timeFrom to the end of band 10 through GetTimeMorning, and treats the
        /// remainder (timeTo minus that end) as extra minutes priced with the morning minutes at
        /// band 8's factor. The evening minutes (bands 9 and 10 combined) are priced at band 9's
        /// factor. The result overwrites whatever GetTimeMorning already stored on the code 11
        /// type, and that type is returned.
        /// </summary>
        public OvertimeType GetOvertimeTypeOpenLawMorning(Nullable<TimeSpan> timeFrom, Nullable<TimeSpan> timeTo)
        {
            OvertimeType blendedType;
            var OvertimeTypeOpenMorning = _context.OvertimeTypes.FirstOrDefault(p => p.OvertimeTypeCode == 8);
            var OvertimeTypeOpenAfternoon = _context.OvertimeTypes.FirstOrDefault(p => p.OvertimeTypeCode == 9);
            var lateEveningEnd = _context.OvertimeTypes.FirstOrDefault(p => p.OvertimeTypeCode == 10).ToTime;
            Nullable<TimeSpan> OverTimeAfternoon;
            // Both spans must come back non-null, because a null morning or evening span makes the
            // .Value reads below throw InvalidOperationException.
            Nullable<TimeSpan> morningTime = this.GetTimeMorning(timeFrom, lateEveningEnd, out OverTimeAfternoon);
            Nullable<TimeSpan> TotalTime = timeTo - lateEveningEnd;
            double eveningPay = Math.Round(OverTimeAfternoon.Value.TotalMinutes) * OvertimeTypeOpenAfternoon.Factor;
            double totalOverTime_Open8 = Math.Round(morningTime.Value.TotalMinutes + TotalTime.Value.TotalMinutes);
            double morningPay = totalOverTime_Open8 * OvertimeTypeOpenMorning.Factor;
            var totalOvertime = OverTimeAfternoon.Value + morningTime.Value + TotalTime.Value;
            // Math.Round rounds halves to even. For example, 90 morning-priced minutes at 1.5 and
            // 120 evening minutes at 2.0 give (135 + 240) / 210 ≈ 1.79.
            var blendedFactor = (eveningPay + morningPay) / Math.Round(totalOvertime.TotalMinutes);

            blendedType = _context.OvertimeTypes.FirstOrDefault(p => p.OvertimeTypeCode == 11);
            if (blendedType != null)
            {
                blendedType.Factor = blendedFactor;
            }
            return blendedType;
        }

        /// <summary>
        /// Mirrors the morning variant. GetTimeMorning measures from the end of band 10 up to
        /// timeTo, and the stretch from timeFrom to that end is added to the evening minutes at
        /// band 9's factor, while the morning minutes use band 8's factor.
        /// </summary>
        public OvertimeType GetOvertimeTypeOpenLawEvening(TimeSpan? timeFrom, TimeSpan? timeTo)
        {
            OvertimeType blendedType;
            var OvertimeTypeOpenMorning = _context.OvertimeTypes.FirstOrDefault(p => p.OvertimeTypeCode == 8);
            var OvertimeTypeOpenAfternoon = _context.OvertimeTypes.FirstOrDefault(p => p.OvertimeTypeCode == 9);
            var lateEveningEnd = _context.OvertimeTypes.FirstOrDefault(p => p.OvertimeTypeCode == 10).ToTime;
            Nullable<TimeSpan> OverTimeAfternoon;
            // The same precondition applies: GetTimeMorning must yield both spans, or the .Value
            // reads throw.
            Nullable<TimeSpan> morningTime = this.GetTimeMorning(lateEveningEnd, timeTo, out OverTimeAfternoon);
            Nullable<TimeSpan> TotalTime = lateEveningEnd - timeFrom;
            double eveningPay = Math.Round(OverTimeAfternoon.Value.TotalMinutes + TotalTime.Value.TotalMinutes) * OvertimeTypeOpenAfternoon.Factor;
            double morningPay = Math.Round(morningTime.Value.TotalMinutes) * OvertimeTypeOpenMorning.Factor;
            var totalOvertime = OverTimeAfternoon.Value + morningTime.Value + TotalTime.Value;
            // The denominator is the rounded total of all three spans, while the numerator rounds
            // the two priced parts separately, so the factor can differ slightly from an unrounded
            // weighting.
            var blendedFactor = (eveningPay + morningPay) / Math.Round(totalOvertime.TotalMinutes);
            blendedType = _context.OvertimeTypes.FirstOrDefault(p => p.OvertimeTypeCode == 11);
            if (blendedType != null)
            {
                blendedType.Factor = blendedFactor;
            }
            return blendedType;
        }

        /// <summary>
        /// Lấy theo giờ, Lấy AUTO
        /// </summary>
        /// <param name="timeFrom"></param>
        /// <param name="timeTo"></param>
        /// <returns></returns>
        public OvertimeType GetOvertimeTypeOpenLaw(Nullable<TimeSpan> timeFrom, Nullable<TimeSpan> timeTo)
        {
            // Splits the range like GetTimeMorning but without moving timeFrom past band 8. A band
            // 10 match replaces the band 9 span and pay instead of adding to them.
            bool inMorningBand = false;
            bool inEveningBand = false;
            bool inLateEveningBand = false;
           TimeSpan? eveningTime = null;
            TimeSpan? morningTime = null;
            double morningPay = 0.0;
            double eveningPay = 0.0;
            OvertimeType result;
            
            OvertimeType OvertimeTypesMorning = _context.OvertimeTypes.FirstOrDefault(p => p.OvertimeTypeCode == 8);
            // A timeFrom in band 8 is measured to the band end, and otherwise a timeTo in band 8
            // is measured from the band start; neither case adds the extra minute.
            if (OvertimeTypesMorning != null && OvertimeTypesMorning.FromTime <= timeFrom && OvertimeTypesMorning.ToTime >= timeFrom)
            {
                inMorningBand = true;
                morningTime = OvertimeTypesMorning.ToTime - timeFrom;
                morningPay = morningTime.Value.TotalMinutes * OvertimeTypesMorning.Factor;
            }
            else if (OvertimeTypesMorning != null && OvertimeTypesMorning.FromTime <= timeTo && OvertimeTypesMorning.ToTime >= timeTo)
            {
                inMorningBand = true;
                morningTime = timeTo - OvertimeTypesMorning.FromTime;
                morningPay = morningTime.Value.TotalMinutes * OvertimeTypesMorning.Factor;
            }
            OvertimeType OvertimeTypes = _context.OvertimeTypes.FirstOrDefault(p => p.OvertimeTypeCode == 9);
            if (OvertimeTypes != null && OvertimeTypes.FromTime <= timeTo && OvertimeTypes.ToTime >= timeTo)
            {
                inEveningBand = true;
                TimeSpan oneMinute = new TimeSpan(0, 1, 0);
                // Only this branch counts the end minute, by adding one minute to timeTo.
                eveningTime = new TimeSpan?(timeTo.Value.Add(oneMinute) - OvertimeTypes.FromTime.Value);
                eveningPay = eveningTime.Value.TotalMinutes * OvertimeTypes.Factor;
            }
            else if (OvertimeTypes != null && OvertimeTypes.FromTime <= timeFrom && OvertimeTypes.ToTime >= timeFrom)
            {
                inEveningBand = true;
                eveningTime = new TimeSpan?(OvertimeTypes.ToTime.Value - timeFrom.Value);
                eveningPay = eveningTime.Value.TotalMinutes * OvertimeTypes.Factor;
            }
            OvertimeType OvertimeTypesN = _context.OvertimeTypes.FirstOrDefault(p => p.OvertimeTypeCode == 10);
            if (OvertimeTypesN != null && OvertimeTypesN.FromTime <= timeTo && OvertimeTypesN.ToTime >= timeTo)
            {
                inLateEveningBand = true;
                eveningTime = timeTo - OvertimeTypesN.FromTime;
                eveningPay = eveningTime.Value.TotalMinutes * OvertimeTypesN.Factor;
            }
            else if (OvertimeTypesN != null && OvertimeTypesN.FromTime <= timeFrom && OvertimeTypesN.ToTime >= timeFrom)
            {
                inLateEveningBand = true;
                eveningTime = OvertimeTypesN.ToTime - timeFrom;
                eveningPay = eveningTime.Value.TotalMinutes * OvertimeTypesN.Factor;
            }
            // For a mixed range, the blended factor (pay divided by minutes) is written to the
            // code 11 type, which is returned and is null if that type is missing.
            if (inMorningBand && (inEveningBand || inLateEveningBand))
            {
                Nullable<TimeSpan> TotalTime = eveningTime + morningTime;
                double totalPay = eveningPay + morningPay;
                double blendedFactor = totalPay / TotalTime.Value.TotalMinutes;
                result = _context.OvertimeTypes.FirstOrDefault(p => p.OvertimeTypeCode == 11);
                if (result != null)
                    result.Factor = blendedFactor;
            }
            else
            {
                // Otherwise it returns the first type whose range contains timeFrom, which is the
                // same rule as GetOvertimeTypeByHour.
                result = _context.OvertimeTypes.FirstOrDefault(p => p.FromTime <= timeFrom && p.ToTime >= timeFrom);
            }
            return result;
        }
        #endregion
    }
}
