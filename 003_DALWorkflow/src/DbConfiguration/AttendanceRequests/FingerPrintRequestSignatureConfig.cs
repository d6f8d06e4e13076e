/*
 * Attaches fingerprint request signatures to their request through FingerPrintRequestId, listed in
 * the request's FingerPrintRequestSignature collection, and to the signing user by UserId. No key
 * is declared here.
 */
using DAL.Workflow.Entities.AttendanceRequests;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class FingerPrintRequestSignatureConfig : IEntityTypeConfiguration<FingerPrintRequestSignature>
    {
        public void Configure(EntityTypeBuilder<FingerPrintRequestSignature> builder)
        {
            builder.HasOne(d => d.FingerPrintRequestCodeNavigation).WithMany(p => p.FingerPrintRequestSignature).HasForeignKey(d => d.FingerPrintRequestId);
            builder.HasOne(d => d.UserCodeNavigation).WithMany().HasForeignKey(d => d.UserId);
        }
    }
}
