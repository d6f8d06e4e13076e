/*
 * Sets the EF Core primary key of Academic_ActivityType, applied by WorkflowContext's assembly
 * scan.
 */
using DAL.Workflow.Entities.Academic;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class Academic_ActivityTypeConfig : IEntityTypeConfiguration<Academic_ActivityType>
    {
        public void Configure(EntityTypeBuilder<Academic_ActivityType> builder)
        {
            // EF's Id naming convention would not pick ActivityTypeCode as the key.
            builder.HasKey(e => e.ActivityTypeCode);
        }
    }
}
