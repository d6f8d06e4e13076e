/*
 * Holds a security user's code, two name forms, the nullable employee code, an image string and a
 * virtual navigation to the employee.
 */
namespace Models.Workflow
{
    public class SecurityUserDto
    {
        public int SecurityUserCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
        public int? EmployeeCode { get; set; }
        public string UserImage { get; set; }
        public virtual EmployeeDto EmployeeCodeNavigation { get; set; }
    }
}
