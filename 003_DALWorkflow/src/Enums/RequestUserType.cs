namespace DAL.Workflow
{
    /// <summary>
    /// Mail recipient roles; SectionManager and Manager (the direct manager) carry the
    /// <see cref="PersonalUserType"/> numbers.
    /// </summary>
    public enum RequestUserType
    {
        SectionManager = 1,
        Manager = 2,
        EmployeeAffairs = 3
    }
}
