/*
 * Attaches vacation signatures to their request through VacationRequestId, listed in
 * VacationRequestSignatures, and to the signing user by UserId. The user keeps no collection of
 * signatures.
 */
using DAL.Workflow.Entities.AttendanceRequests;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class VacationRequestSignatureConfig : IEntityTypeConfiguration<VacationRequestSignature>
    {
        public void Configure(EntityTypeBuilder<VacationRequestSignature> builder)
        {
            builder.HasOne(d => d.VacationRequestCodeNavigation).WithMany(p => p.VacationRequestSignatures).HasForeignKey(d => d.VacationRequestId);
            builder.HasOne(d => d.UserCodeNavigation).WithMany().HasForeignKey(d => d.UserId);
        }
    }
}
