/*
 * Holds the string values of a scholarship request: scholarship type, faculty, program and
 * relative type in Ar and En forms, the year, relative name, employee and unit names, signatory
 * and receiver names and a signature link. Year is a string, so a numeric year must be formatted
 * by whoever fills it. RelativeName has no Ar counterpart. Unset properties stay null.
 */
namespace Models.Workflow.AdministrativeRequests.Dto
{
    public class ScholarshipRequestFields
    {
        public string ScholarshipTypeAr { get; set; }
        public string ScholarshipTypeEn { get; set; }
        public string FacultyAr { get; set; }
        public string FacultyEn { get; set; }
        public string Year { get; set; }
        public string EmployeeName { get; set; }
        public string EmployeeNameAr { get; set; }
        public string DepartmentName { get; set; }
        public string DepartmentNameAr { get; set; }
        public string SectionName { get; set; }
        public string SectionNameAr { get; set; }
        public string RequestDate { get; set; }
        public string PositionName { get; set; }
        public string PositionNameAr { get; set; }
        public string EmployeeCode { get; set; }
        public string SignatoryName { get; set; }
        public string SignatoryNameAr { get; set; }
        public string ReceiverUserNameEn { get; set; }
        public string ReceiverUserNameAr { get; set; }
        public string SignatureLink { get; set; }
        public string RelativeTypeAr { get; set; }
        public string RelativeTypeEn { get; set; }
        public string RelativeName { get; set; }
        public string ProgramAr { get; set; }
        public string ProgramEn { get; set; }
    }
}
