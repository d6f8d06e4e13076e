namespace Models.Workflow
{
    /// <summary>
    /// Names of the employee's position, section and department, filled for display by the request services.
    /// </summary>
    public class EmployeeDetailsDto
    {
        public string PositionName { get; set; }
        public string SectionName { get; set; }
        public string DepartmentName { get; set; }
    }
}
