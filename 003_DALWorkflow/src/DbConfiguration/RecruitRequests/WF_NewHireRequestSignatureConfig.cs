/*
 * Maps WF_NewHireRequestSignature keyed by NewHireRequestSignatureCode, and attaches many
 * signatures to one WF_NewHireRequest.
 */
using DAL.Workflow.Entities.RecruitRequests;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class WF_NewHireRequestSignatureConfig : IEntityTypeConfiguration<WF_NewHireRequestSignature>
    {
        public void Configure(EntityTypeBuilder<WF_NewHireRequestSignature> builder)
        {
            builder.HasKey(e => e.NewHireRequestSignatureCode);

            // NewHireRequestCode is the foreign key, and only the request side,
            // WfNewHireRequestSignatures, is navigable.
            builder.HasOne<WF_NewHireRequest>()
                .WithMany(p => p.WfNewHireRequestSignatures)
                .HasForeignKey(d => d.NewHireRequestCode);
        }
    }
}
