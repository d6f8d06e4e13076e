/*
 * Maps Academic_Committee as a one-to-one extension of WfMasterRequest that shares its key.
 */
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.Academic;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class Academic_CommitteeConfig : IEntityTypeConfiguration<Academic_Committee>
    {
        public void Configure(EntityTypeBuilder<Academic_Committee> builder)
        {
            // Key and foreign key are one column: committee row 42 extends master request 42, so a
            // request has at most one.
            builder.HasKey(e => e.MasterRequestCode);

            builder.HasOne<WfMasterRequest>()
                .WithOne()
                .HasForeignKey<Academic_Committee>(d => d.MasterRequestCode);
        }
    }
}
