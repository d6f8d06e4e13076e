/*
 * Sets the EF Core primary key of Academic_CommitteeCategory, applied by WorkflowContext's
 * assembly scan.
 */
using DAL.Workflow.Entities.Academic;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class Academic_CommitteeCategoryConfig : IEntityTypeConfiguration<Academic_CommitteeCategory>
    {
        public void Configure(EntityTypeBuilder<Academic_CommitteeCategory> builder)
        {
            // EF's Id naming convention would not pick CommitteeCategoryCode as the key.
            builder.HasKey(e => e.CommitteeCategoryCode);
        }
    }
}
