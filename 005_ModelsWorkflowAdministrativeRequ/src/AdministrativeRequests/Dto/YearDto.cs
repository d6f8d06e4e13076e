/*
 * A lookup entry made of an int code and its display name.
 */
namespace Models.Workflow.AdministrativeRequests.Dto
{
    public class YearDto
    {
        public int LookupCode { get; set; }
        public string LookupName { get; set; }
    }
}
