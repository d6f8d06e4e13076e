/*
 * Ties a master request to an insurance status code and to family member entries. Each entry
 * repeats MasterRequestCode, and nothing here keeps those codes equal.
 */
using System.Collections.Generic;

namespace Models.Workflow.AdministrativeRequests.Dto
{
    public class MedicalInsuranceRequestDto
    {
        public int MasterRequestCode { get; set; }
        public int MedicalInsuranceRequestStatusCode { get; set; }
        public ICollection<MedicalInsuranceRequestFamilyMemberDto> MedicalInsuranceRequestFamilyMembers { get; set; }
        public WfMasterRequestDto MasterRequestCodeNavigation { get; set; }
    }
}
