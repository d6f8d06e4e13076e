/*
 * A status lookup entry: an int code with a plain Name and an Arabic_Name.
 */
namespace Models.Workflow.AdministrativeRequests.Dto
{
    public class MedicalInsuranceRequestStatusDto
    {
        public int MedicalInsuranceRequestStatusCode { get; set; }
        public string Name { get; set; }
        public string Arabic_Name { get; set; }
    }
}
