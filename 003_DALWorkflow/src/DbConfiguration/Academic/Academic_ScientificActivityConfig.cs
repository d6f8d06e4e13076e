/*
 * Binds each Academic_ScientificActivity row to one WfMasterRequest by reusing MasterRequestCode
 * as both primary and foreign key; saving a row whose code has no master request breaks the
 * foreign key constraint.
 */
using DAL.Workflow.Entities;
using DAL.Workflow.Entities.Academic;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class Academic_ScientificActivityConfig : IEntityTypeConfiguration<Academic_ScientificActivity>
    {
        public void Configure(EntityTypeBuilder<Academic_ScientificActivity> builder)
        {
            builder.HasKey(e => e.MasterRequestCode);

            builder.HasOne<WfMasterRequest>()
                .WithOne()
                .HasForeignKey<Academic_ScientificActivity>(d => d.MasterRequestCode);
        }
    }
}
