/*
 * Sets the EF Core primary key of Academic_CommitteeType, applied by WorkflowContext's assembly
 * scan.
 */
using DAL.Workflow.Entities.Academic;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace DAL.Workflow.DbConfiguration
{
    public class Academic_CommitteeTypeConfig : IEntityTypeConfiguration<Academic_CommitteeType>
    {
        public void Configure(EntityTypeBuilder<Academic_CommitteeType> builder)
        {
            // EF's Id naming convention would not pick CommitteeTypeCode as the key.
            builder.HasKey(e => e.CommitteeTypeCode);
        }
    }
}
