/*
 * Links each permission signature to its request's PermissionRequestSignatures collection, to the
 * signing user, and to a request status. The status link uses Approved as its foreign key, so
 * Approved holds a status key rather than a flag.
 */
using DAL.Workflow.Entities.AttendanceRequests;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class PermissionRequestSignatureConfig : IEntityTypeConfiguration<PermissionRequestSignature>
    {
        public void Configure(EntityTypeBuilder<PermissionRequestSignature> builder)
        {
            builder.HasOne(d => d.PermissionRequestCodeNavigation).WithMany(p => p.PermissionRequestSignatures).HasForeignKey(d => d.PermissionRequestId);
            builder.HasOne(d => d.UserCodeNavigation).WithMany().HasForeignKey(d => d.UserId);
            builder.HasOne(d => d.WfRequestStatus).WithMany().HasForeignKey(d => d.Approved);
        }
    }
}
