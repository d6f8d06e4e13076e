/*
 * Holds only the master request code, with no further request fields.
 */
namespace Models.Workflow.AdministrativeRequests.Dto
{
    public class NewSectionDepartRequestDto
    {
        public int MasterRequestCode { get; set; }
    }
}
