/*
 * Links final-day-rest signatures to a compensation request through
 * CompensationRequestForADayOfRestId and to the signing user through UserId. No key is declared
 * here, so the key must come from conventions or attributes.
 */
using DAL.Workflow.Entities.AttendanceRequests;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class CompensationRequestFinalDayRestSignatureConfig : IEntityTypeConfiguration<CompensationRequestFinalDayRestSignature>
    {
        public void Configure(EntityTypeBuilder<CompensationRequestFinalDayRestSignature> builder)
        {
            // The empty WithMany() means this relationship adds no collection on the request side.
            builder.HasOne(d => d.CompensationRequestForAdayOfRest).WithMany().HasForeignKey(d => d.CompensationRequestForADayOfRestId);
            builder.HasOne(d => d.UserCodeNavigation).WithMany().HasForeignKey(d => d.UserId);
        }
    }
}
