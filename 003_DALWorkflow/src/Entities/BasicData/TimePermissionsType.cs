/*
 * Defines a time permission type with names, an optional vacation affection code, reason and
 * overtime flags, and optional limits per day, per month and in minutes. Nullable limits stay
 * unset rather than zero.
 */
namespace DAL.Workflow.Entities.BasicData
{
    public partial class TimePermissionsType
    {
        public int TimePermissionCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public int? VacationAffectionCode { get; set; }
        public bool ReasonRequired { get; set; }
        public bool HaveOverTime { get; set; }
        public int? MaximumCountPerDay { get; set; }
        public int? MaximumCountPerMonth { get; set; }
        public int? MaximumCountPerMonthActionCode { get; set; }
        public int? MaximumMinutes { get; set; }
        public int? MinimumMinutes { get; set; }
        public int? MaximumMinutesPerMonth { get; set; }
    }
}
