/*
 * Holds only a master request code.
 */
namespace Models.Workflow.AdministrativeRequests.Dto
{
    public class ChangeSectionDepartRequestDto
    {
        public int MasterRequestCode { get; set; }
    }
}
