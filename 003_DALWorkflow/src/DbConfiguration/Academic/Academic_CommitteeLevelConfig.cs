/*
 * Sets the EF Core primary key of Academic_CommitteeLevel, applied by WorkflowContext's assembly
 * scan.
 */
using DAL.Workflow.Entities.Academic;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class Academic_CommitteeLevelConfig : IEntityTypeConfiguration<Academic_CommitteeLevel>
    {
        public void Configure(EntityTypeBuilder<Academic_CommitteeLevel> builder)
        {
            // EF's Id naming convention would not pick CommitteeLevelCode as the key.
            builder.HasKey(e => e.CommitteeLevelCode);
        }
    }
}
