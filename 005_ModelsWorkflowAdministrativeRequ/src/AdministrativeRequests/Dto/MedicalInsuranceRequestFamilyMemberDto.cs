/*
 * Pairs a master request code with a family member's ID number string.
 */
namespace Models.Workflow.AdministrativeRequests.Dto
{
    public class MedicalInsuranceRequestFamilyMemberDto
    {
        public int MasterRequestCode { get; set; }
        public string IdNumber { get; set; }
    }
}
