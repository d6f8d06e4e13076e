/*
 * Stores insurance family members under a composite key of MasterRequestCode and IdNumber, many
 * per MedicalInsuranceRequest.
 */
using DAL.Workflow.Entities.AdministrativeRequests;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class MedicalInsuranceRequestFamilyMemberConfig : IEntityTypeConfiguration<MedicalInsuranceRequestFamilyMember>
    {
        public void Configure(EntityTypeBuilder<MedicalInsuranceRequestFamilyMember> builder)
        {
            // Example: request 5 can hold members with IdNumber A and B, but a second member with
            // IdNumber A under request 5 is rejected.
            builder.HasKey(e => new { e.MasterRequestCode, e.IdNumber });
            builder.HasOne<MedicalInsuranceRequest>().WithMany(p => p.MedicalInsuranceRequestFamilyMembers).HasForeignKey(d => d.MasterRequestCode);
        }
    }
}
