namespace DAL.Workflow
{
    /// <summary>
    /// Lookup codes: the WFCheckDayOffDependOn sources (as DayOffConfigSource) and the "Other" allowance type.
    /// </summary>
    public enum RepositoryLookups
    {
        Attendance = 1,
        StartPeriodTransaction = 2,
        Vacation = 3,
        OtherAllowanceType = 3
    }
}
