/*
 * Keys PenaltyRequestSignature on PenaltyRequestSignatureCode and ties each signature to one
 * penalty request and one user.
 */
using DAL.Workflow.Entities.AdministrativeRequests;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class PenaltyRequestSignatureConfig : IEntityTypeConfiguration<PenaltyRequestSignature>
    {
        public void Configure(EntityTypeBuilder<PenaltyRequestSignature> builder)
        {
            builder.HasKey(e => e.PenaltyRequestSignatureCode);
            // The penalty request's WFPenaltyRequestSignature collection holds every signature
            // whose PenaltyRequestCode matches its key.
            builder.HasOne(d => d.PenaltyRequestCodeNavigation).WithMany(p => p.WFPenaltyRequestSignature).HasForeignKey(d => d.PenaltyRequestCode);
            builder.HasOne(d => d.SecurityUserNavigation).WithMany().HasForeignKey(d => d.UserCode);
        }
    }
}
