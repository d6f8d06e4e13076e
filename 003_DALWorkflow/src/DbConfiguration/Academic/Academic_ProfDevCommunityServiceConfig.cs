/*
 * Stores Academic_ProfDevCommunityService as a one-to-one extension of WfMasterRequest: its
 * primary key MasterRequestCode doubles as the foreign key, so a row can only be saved for an
 * existing master request, and only once.
 */
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.Academic;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class Academic_ProfDevCommunityServiceConfig : IEntityTypeConfiguration<Academic_ProfDevCommunityService>
    {
        public void Configure(EntityTypeBuilder<Academic_ProfDevCommunityService> builder)
        {
            builder.HasKey(e => e.MasterRequestCode);

            builder.HasOne<WfMasterRequest>()
                .WithOne()
                .HasForeignKey<Academic_ProfDevCommunityService>(d => d.MasterRequestCode);
        }
    }
}
