/*
 * Lookup row for a medical insurance request status: code, Name and Arabic_Name.
 */
namespace DAL.Workflow.Entities.AdministrativeRequests
{
    public partial class MedicalInsuranceRequestStatus
    {
        public int MedicalInsuranceRequestStatusCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
