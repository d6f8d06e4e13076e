/*
 * Relates OverTimeRequestSignature rows many-to-one to an overtime request and to a user.
 */
using DAL.Workflow.Entities.AdministrativeRequests;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class OverTimeRequestSignatureConfig : IEntityTypeConfiguration<OverTimeRequestSignature>
    {
        public void Configure(EntityTypeBuilder<OverTimeRequestSignature> builder)
        {
            // The inverse collection WfOverTimeRequestSignatures lets an overtime request load all
            // its signatures; the user side has none.
            builder.HasOne(d => d.OverTimeRequestCodeNavigation).WithMany(p => p.WfOverTimeRequestSignatures).HasForeignKey(d => d.OverTimeRequestId);
            builder.HasOne(d => d.UserCodeNavigation).WithMany().HasForeignKey(d => d.UserId);
        }
    }
}
