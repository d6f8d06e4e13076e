/*
 * Describes one vacation type: a byte code, names, a split flag and optional limits such as
 * MaximumDaysConsumedPerYear, MustRequestBeforeDays, HiringFromMonths and repeat settings. A null
 * limit holds no value, and nothing here enforces any limit.
 */
namespace DAL.Workflow.Entities.BasicData
{
    public partial class VacationType
    {
        /// <summary>
        /// VacationCode is a byte, so codes run from 0 to 255, the same range as the other byte
        /// codes below.
        /// </summary>
        public byte VacationCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public byte VacationCollectCode { get; set; }
        public bool CanSplitVacation { get; set; }
        public int? MaximumDaysConsumedPerYear { get; set; }
        public int? MustRequestBeforeDays { get; set; }
        public int? HiringFromMonths { get; set; }
        public byte? GenderTypeCode { get; set; }
        public byte? RepeatVacationTypeCode { get; set; }
        public int? RepeatVacationYearlyCount { get; set; }
        public int? TheMaximumNumberOfDaysAtAtime { get; set; }
        public byte? CalcVacationYearlyFromTypeCode { get; set; }
    }
}
