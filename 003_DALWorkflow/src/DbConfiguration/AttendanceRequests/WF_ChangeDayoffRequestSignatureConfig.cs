/*
 * Keys change-day-off signatures by ChangeDayoffRequestSignatureId. Each one links through
 * ChangeDayoffRequestId to a request, whose ChangeDayoffRequestSignatureCodeNavigation collection
 * lists it, and through UserId to a security user.
 */
using DAL.Workflow.Entities.AttendanceRequests;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class WF_ChangeDayoffRequestSignatureConfig : IEntityTypeConfiguration<WF_ChangeDayoffRequestSignature>
    {
        public void Configure(EntityTypeBuilder<WF_ChangeDayoffRequestSignature> builder)
        {
            builder.HasKey(e => e.ChangeDayoffRequestSignatureId);
            builder.HasOne(d => d.WF_ChangeDayoffRequest).WithMany(p => p.ChangeDayoffRequestSignatureCodeNavigation).HasForeignKey(d => d.ChangeDayoffRequestId);
            builder.HasOne(d => d.SecurityUser).WithMany().HasForeignKey(d => d.UserId);
        }
    }
}
