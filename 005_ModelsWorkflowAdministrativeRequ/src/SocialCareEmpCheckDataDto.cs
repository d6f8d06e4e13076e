namespace Models.Workflow
{
    /// <summary>
    /// An employee's social care allowance for a type: the due value, what was used and what remains.
    /// </summary>
    public class SocialCareEmpCheckDataDto
    {
        public double LevelDueValue { get; set; }
        public int MaxInstallmentsCount { get; set; }
        public double TotalCost { get; set; }
        public double? RemainingBalance { get; set; }
    }
}
