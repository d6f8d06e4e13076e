/*
 * Keys air ticket request signatures by AirTicketRequestSignatureCode and attaches each one to its
 * request's AirTicketRequestSignatures collection. Each signature also links to the signing user
 * through UserCode, and that user keeps no collection back.
 */
using DAL.Workflow.Entities.AdministrativeRequests;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class WF_AirTicketRequestSignatureConfig : IEntityTypeConfiguration<WF_AirTicketRequestSignature>
    {
        public void Configure(EntityTypeBuilder<WF_AirTicketRequestSignature> builder)
        {
            builder.HasKey(e => e.AirTicketRequestSignatureCode);
            builder.HasOne(d => d.AirTicketRequestCodeNavigation).WithMany(p => p.AirTicketRequestSignatures).HasForeignKey(d => d.AirTicketRequestCode);
            builder.HasOne(d => d.UserCodeNavigation).WithMany().HasForeignKey(d => d.UserCode);
        }
    }
}
