/*
 * Links each OverTimeRequestFinalSignature many-to-one to one overtime request and one user.
 */
using DAL.Workflow.Entities.AdministrativeRequests;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class OverTimeRequestFinalSignatureConfig : IEntityTypeConfiguration<OverTimeRequestFinalSignature>
    {
        public void Configure(EntityTypeBuilder<OverTimeRequestFinalSignature> builder)
        {
            // The overtime request exposes no collection of final signatures, unlike ordinary
            // signatures, which appear in WfOverTimeRequestSignatures.
            builder.HasOne(d => d.OverTimeRequestCodeNavigation).WithMany().HasForeignKey(d => d.OverTimeRequestId);
            builder.HasOne(d => d.UserCodeNavigation).WithMany().HasForeignKey(d => d.UserId);
        }
    }
}
