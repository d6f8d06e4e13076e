/*
 * Maps Academic_ResearchProfile as a one-to-one dependent of WfMasterRequest whose primary key,
 * MasterRequestCode, is also its foreign key.
 */
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.Academic;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class Academic_ResearchProfileConfig : IEntityTypeConfiguration<Academic_ResearchProfile>
    {
        public void Configure(EntityTypeBuilder<Academic_ResearchProfile> builder)
        {
            builder.HasKey(e => e.MasterRequestCode);

            // Because the foreign key is the primary key, each master request can own at most one
            // research profile row.
            builder.HasOne<WfMasterRequest>()
                .WithOne()
                .HasForeignKey<Academic_ResearchProfile>(d => d.MasterRequestCode);
        }
    }
}
