/*
 * Links each Academic_Publication to a single WfMasterRequest through a shared key:
 * MasterRequestCode is the primary key and the foreign key, and neither side names a navigation
 * property.
 */
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.Academic;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class Academic_PublicationConfig : IEntityTypeConfiguration<Academic_Publication>
    {
        public void Configure(EntityTypeBuilder<Academic_Publication> builder)
        {
            builder.HasKey(e => e.MasterRequestCode);

            builder.HasOne<WfMasterRequest>()
                .WithOne()
                .HasForeignKey<Academic_Publication>(d => d.MasterRequestCode);
        }
    }
}
