/*
 * Maps Academic_CoExtraCurricularActivity as a one-to-one extension of WfMasterRequest that shares
 * its key.
 */
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.Academic;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class Academic_CoExtraCurricularActivityConfig : IEntityTypeConfiguration<Academic_CoExtraCurricularActivity>
    {
        public void Configure(EntityTypeBuilder<Academic_CoExtraCurricularActivity> builder)
        {
            // Key and foreign key are one column: activity row 42 extends master request 42, so a
            // request has at most one.
            builder.HasKey(e => e.MasterRequestCode);

            // No navigation is named on either side, so the link exists only in the model.
            builder.HasOne<WfMasterRequest>()
                .WithOne()
                .HasForeignKey<Academic_CoExtraCurricularActivity>(d => d.MasterRequestCode);
        }
    }
}
