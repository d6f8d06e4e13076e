/*
 * Maps Academic_Award as a one-to-one extension of WfMasterRequest that shares its key.
 */
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.Academic;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class Academic_AwardConfig : IEntityTypeConfiguration<Academic_Award>
    {
        public void Configure(EntityTypeBuilder<Academic_Award> builder)
        {
            // Key and foreign key are the same column: award row 42 extends master request 42, so
            // a request has at most one award.
            builder.HasKey(e => e.MasterRequestCode);

            builder.HasOne<WfMasterRequest>()
                .WithOne()
                .HasForeignKey<Academic_Award>(d => d.MasterRequestCode);
        }
    }
}
