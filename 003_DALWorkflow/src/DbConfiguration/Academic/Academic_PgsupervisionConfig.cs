/*
 * Ties each Academic_Pgsupervision row to one WfMasterRequest by sharing its key:
 * MasterRequestCode is both the primary key and the foreign key, so a master request has at most
 * one such row.
 */
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.Academic;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class Academic_PgsupervisionConfig : IEntityTypeConfiguration<Academic_Pgsupervision>
    {
        public void Configure(EntityTypeBuilder<Academic_Pgsupervision> builder)
        {
            builder.HasKey(e => e.MasterRequestCode);

            builder.HasOne<WfMasterRequest>()
                .WithOne()
                .HasForeignKey<Academic_Pgsupervision>(d => d.MasterRequestCode);
        }
    }
}
