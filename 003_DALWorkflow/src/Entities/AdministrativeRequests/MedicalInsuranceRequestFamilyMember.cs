/*
 * One family member's IdNumber under a medical insurance master request.
 */
namespace DAL.Workflow.Entities.AdministrativeRequests
{
    public partial class MedicalInsuranceRequestFamilyMember
    {
        public int MasterRequestCode { get; set; }
        public string IdNumber { get; set; }
    }
}
