/*
 * Configures Academic_Sponser as a one-to-one extension of WfMasterRequest keyed by
 * MasterRequestCode.
 */
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.Academic;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class Academic_SponserConfig : IEntityTypeConfiguration<Academic_Sponser>
    {
        public void Configure(EntityTypeBuilder<Academic_Sponser> builder)
        {
            builder.HasKey(e => e.MasterRequestCode);

            // The shared key lets a master request have at most one Academic_Sponser row, and
            // neither entity gets a navigation property.
            builder.HasOne<WfMasterRequest>()
                .WithOne()
                .HasForeignKey<Academic_Sponser>(d => d.MasterRequestCode);
        }
    }
}
