/*
 * Keys DisclaimerRequestSignature on DisclaimerRequestSignatureCode and links each signature to a
 * user through UserCode.
 */
using DAL.Workflow.Entities.AdministrativeRequests;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class DisclaimerRequestSignatureConfig : IEntityTypeConfiguration<DisclaimerRequestSignature>
    {
        public void Configure(EntityTypeBuilder<DisclaimerRequestSignature> builder)
        {
            builder.HasKey(e => e.DisclaimerRequestSignatureCode);
            // The empty WithMany() leaves the user without a collection of signatures; many
            // signatures may share one UserCode.
            builder.HasOne(d => d.SecurityUserNavigation).WithMany().HasForeignKey(d => d.UserCode);
        }
    }
}
