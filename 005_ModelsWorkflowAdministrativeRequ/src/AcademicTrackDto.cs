namespace Models.Workflow
{
    /// <summary>
    /// Base of the master request DTO carrying the assignment whose track the signatures follow.
    /// </summary>
    public class AcademicTrackDto : EmployeeDetailsDto
    {
        public int? AssignmentCode { get; set; }
    }
}
