/*
 * Medical insurance details for one WfMasterRequest: a status code, plus the family members
 * attached to it as MedicalInsuranceRequestFamilyMember rows.
 */
using System.Collections.Generic;

namespace DAL.Workflow.Entities.AdministrativeRequests
{
    public partial class MedicalInsuranceRequest
    {
        public MedicalInsuranceRequest()
        {
            // A new instance starts with an empty set, so members can be added without a null
            // check; the public setter can still replace it.
            MedicalInsuranceRequestFamilyMembers = new HashSet<MedicalInsuranceRequestFamilyMember>();
        }

        public int MasterRequestCode { get; set; }
        public int MedicalInsuranceRequestStatusCode { get; set; }

        public virtual WfMasterRequest MasterRequestCodeNavigation { get; set; }
        public virtual ICollection<MedicalInsuranceRequestFamilyMember> MedicalInsuranceRequestFamilyMembers { get; set; }
    }
}
