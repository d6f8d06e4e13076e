/*
 * Ties each day-of-rest compensation signature to its request, which lists signatures in
 * CompensationRequestForADayOfRestSignatures, and to the signing user by UserId. The key is left
 * to conventions.
 */
using DAL.Workflow.Entities.AttendanceRequests;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class CompensationRequestForADayOfRestSignatureConfig : IEntityTypeConfiguration<CompensationRequestForADayOfRestSignature>
    {
        public void Configure(EntityTypeBuilder<CompensationRequestForADayOfRestSignature> builder)
        {
            builder.HasOne(d => d.CompensationRequestForAdayOfRest).WithMany(p => p.CompensationRequestForADayOfRestSignatures).HasForeignKey(d => d.CompensationRequestForADayOfRestId);
            builder.HasOne(d => d.UserCodeNavigation).WithMany().HasForeignKey(d => d.UserId);
        }
    }
}
